/*
 * Shows a notification-area icon for a form and turns the icon's callback messages into
 * StatusChanged events carrying a DataItem. In HandleTrayMessage, lParam 514 or 517 opens a popup
 * menu after a delay on a background thread, and 515 or 518 raises Open at once and suppresses any
 * pending menu. The menu is built and tracked on the form's thread through Invoke. It holds Open,
 * an optional Chat item, a separator and Exit. AddIcon, ModifyIcon and RemoveIcon share one icon
 * id and the window handle taken at construction.
 */
#nullable disable

internal sealed class TrayIconService(System.Windows.Forms.Form form, System.Globalization.CultureInfo culture) : ILocalizable
{
    private event System.EventHandler<ItemEventArgs> StatusChanged;

    private readonly System.Windows.Forms.Form ownerForm = form;
    /// <summary>
    /// Reading Handle here makes the form's window exist at construction. Every icon call and the
    /// menu use this one captured value.
    /// </summary>
    private System.IntPtr windowHandle = form.Handle;
    private System.Globalization.CultureInfo uiCulture = culture;

    private bool chatEnabled = false;

    /// <summary>
    /// Serves both as the id passed to the shell and as the value matched against the wParam of
    /// callback messages, so messages for any other id never open the menu or raise Open.
    /// </summary>
    private int iconId = 9988;

    /// <summary>
    /// Tick count of the last 515 or 518 message. A menu opens only if more than 1000 has passed
    /// since it, both when the thread starts and after its wait.
    /// </summary>
    public int LastClickTick = 0;

    private const uint OpenCommandId = 1;
    private const uint ExitCommandId = 3;
    private const uint ChatCommandId = 4;

    // right- and bottom-aligned, returns the chosen command id
    private const uint TrayMenuFlags = 0x0128;
    private const uint WmNull = 0;

    public void AddStatusChanged(global::System.EventHandler<ItemEventArgs> handler) =>
        StatusChanged += handler;

    public void RemoveStatusChanged(global::System.EventHandler<ItemEventArgs> handler) =>
        StatusChanged -= handler;

    public bool AddIcon(System.IntPtr icon) => SendNotifyIcon(windowHandle, 0, (uint)iconId, icon) != 0;

    public void RemoveIcon()
    {
        SendNotifyIcon(windowHandle, 2, (uint)iconId, System.IntPtr.Zero);
    }

    public void ModifyIcon(System.IntPtr icon)
    {
        SendNotifyIcon(windowHandle, 1, (uint)iconId, icon);
    }

    /// <summary>
    /// Sleeps 300 ms, then rechecks LastClickTick, so a 515 or 518 that arrives meanwhile cancels
    /// the menu. Example: a thread starts at tick 10000, a 515 sets LastClickTick to 10150, and the
    /// check at about 10300 gives 150, not over 1000, so no menu opens. With no subscribers the
    /// menu is not shown at all.
    /// </summary>
    private void OnTrayClickDelayed()
    {
        System.Threading.Thread.Sleep(300);
        if (SystemHelpers.GetTickCount() - LastClickTick > 1000)
        {
            if (StatusChanged != null)
            {
                DataItem addClick = GetMenuSelection();
                StatusChanged?.Invoke(this, new ItemEventArgs(addClick));
            }
        }
    }

    public void HandleTrayMessage(ref System.Windows.Forms.Message message)
    {
        if (message.Msg == 3025)
        {
            if (message.LParam == 514 || message.LParam == 517)
            {
                // Each qualifying message starts its own background thread, so the 300 ms wait
                // never blocks the form's message loop.
                if (message.WParam == iconId && SystemHelpers.GetTickCount() - LastClickTick > 1000)
                {
                    new System.Threading.Thread(new System.Threading.ThreadStart(OnTrayClickDelayed)) { IsBackground = true }.Start();
                }
            }
            if (message.LParam == 515 || message.LParam == 518)
            {
                // Recorded before the id check, so a 515 or 518 for any icon id still blocks menus
                // for the next 1000.
                LastClickTick = SystemHelpers.GetTickCount();
                if (message.WParam == iconId)
                {
                    StatusChanged?.Invoke(this, new ItemEventArgs(DataItem.Open));
                }
            }
        }
    }

    #region methods _____________________________________________________________________

    [global::System.Runtime.InteropServices.DllImport("Shell32.dll")]
    internal static extern int Shell_NotifyIcon(int message, ref global::TrayIconService.NotifyIconData data);

    [global::System.Runtime.InteropServices.DllImport("user32.dll")]
    internal static extern int SetForegroundWindow(global::System.IntPtr window);

    [global::System.Runtime.InteropServices.DllImport("user32.dll")]
    internal static extern int ShowWindow(global::System.IntPtr window, int command);

    [global::System.Runtime.InteropServices.DllImport("user32.dll")]
    internal static extern global::System.IntPtr GetFocus();

    #endregion

    #region structs _____________________________________________________________________

    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential)]
    internal struct NotifyIconData
    {
        internal int Size;
        internal global::System.IntPtr Window;
        internal uint Id;
        internal uint Flags;
        internal uint CallbackMessage;
        internal global::System.IntPtr Icon;
    }

    #endregion

    /// <summary>
    /// CallbackMessage must stay equal to the 3025 tested in HandleTrayMessage, and Id to iconId,
    /// or callbacks are not recognized. The command comes from the caller: AddIcon passes 0,
    /// ModifyIcon 1 and RemoveIcon 2. Only AddIcon checks the result.
    /// </summary>
    private int SendNotifyIcon(global::System.IntPtr window, int command, uint id, global::System.IntPtr icon)
    {
        NotifyIconData taskBarInfo = new()
        {
            Size = 152,
            Icon = icon,
            Window = window,
            CallbackMessage = 3025,
            Flags = 3,
            Id = id
        };
        return Shell_NotifyIcon(command, ref taskBarInfo);
    }

    public void SetCulture(global::System.Globalization.CultureInfo newCulture) => uiCulture = newCulture;

    public void EnableChat()
    {
        chatEnabled = true;
    }

    public void DisableChat()
    {
        chatEnabled = false;
    }

    /// <summary>
    /// Called from the background thread. Invoke runs ShowTrayMenu on the form's thread and blocks
    /// until it returns the selection.
    /// </summary>
    private DataItem GetMenuSelection() => ownerForm.Invoke<DataItem>(ShowTrayMenu);

    private global::System.IntPtr BuildTrayMenu()
    {
        System.IntPtr CREATE_MENU = NativeMethods.CreatePopupMenu();

        NativeMethods.AppendMenuW(CREATE_MENU, NativeMethods.MenuHandle.String, OpenCommandId, LocalizationResources.LocalizationResources_RuntimeUI.Open_WhiteSpaces);
        if (chatEnabled)
            NativeMethods.AppendMenuW(CREATE_MENU, NativeMethods.MenuHandle.String, ChatCommandId, LocalizationResources.LocalizationResources_RuntimeUI.Chat_WhiteSpaces);

        NativeMethods.AppendMenuW(CREATE_MENU, NativeMethods.MenuHandle.Separator, 0u, null);
        NativeMethods.AppendMenuW(CREATE_MENU, NativeMethods.MenuHandle.String, ExitCommandId, LocalizationResources.LocalizationResources_RuntimeUI.Exit);

        return CREATE_MENU;
    }

    private DataItem ShowTrayMenu()
    {
        try
        {
            // Sets this thread's UI culture to uiCulture before the menu strings are read.
            System.Threading.Thread.CurrentThread.CurrentUICulture = uiCulture;

            NativeMethods.GetCursorPos(out NativeMethods.MenuItemInfo cursor);
            System.IntPtr hMenu = BuildTrayMenu();

            // The window is made foreground before tracking, and an empty WmNull message is posted
            // afterwards. These are the usual Win32 steps so the popup closes when the user clicks
            // elsewhere.
            NativeMethods.SetForegroundWindow(windowHandle);

            int SelectedMenuItem = NativeMethods.TrackPopupMenuEx(hMenu, TrayMenuFlags,
                                    cursor.X, cursor.Y, windowHandle, global::System.IntPtr.Zero);

            NativeMethods.PostMessageA(windowHandle, WmNull, global::System.IntPtr.Zero, global::System.IntPtr.Zero);

            NativeMethods.DestroyMenu(hMenu);

            // The returned command id becomes the DataItem value as is, so OpenCommandId,
            // ChatCommandId and ExitCommandId decide what handlers receive. Any exception in
            // building or tracking gives DataItem.None.
            return (DataItem)SelectedMenuItem;
        }
        catch
        {
            return DataItem.None;
        }
    }
}
