/*
 * Shows a small borderless, always-on-top window listing users connected through client command
 * connections, with an optional button per row to drop a connection. Events from runtimeService
 * can arrive on any thread and are moved onto the thread that built the form. There they update
 * three flags and the user list, and a queued RefreshList then rebuilds the table. Those flags
 * decide whether the window is shown and whether a third drop-button column is laid out. The
 * window can be dragged vertically by its body or logo, and a click without movement toggles the
 * list panel.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;


internal sealed class ConnectedUsersForm : Form, ILocalizable
{
    /// <summary>
    /// Immutable-looking title/detail pair with record-style value equality, hashing, text output
    /// and deconstruction; it only carries the two strings shown in one table row.
    /// </summary>
    private struct SupervisorRow : IEquatable<ConnectedUsersForm.SupervisorRow>
    {
        string title;
        string detail;

        public SupervisorRow(string title, string detail) { this.title = title; this.detail = detail; }

        public string GetTitle() { return title; }
        public void SetTitle(string value) { title = value; }
        public string GetDetail() { return detail; }
        public void SetDetail(string value) { detail = value; }



        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(ResourceStrings.GetString(-64307014));
            builder.Append(ResourceStrings.GetString(-64297755));
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        bool PrintMembers(System.Text.StringBuilder builder)
        {
            builder.Append(ResourceStrings.GetString(-64307114)).Append(GetTitle()); builder.Append(ResourceStrings.GetString(-64307104)).Append(GetDetail());
            return true;
        }

        public static bool operator !=(ConnectedUsersForm.SupervisorRow left, ConnectedUsersForm.SupervisorRow right) { return !(left == right); }
        public static bool operator ==(ConnectedUsersForm.SupervisorRow left, ConnectedUsersForm.SupervisorRow right) { return left.Equals(right); }

        public override int GetHashCode()
        {
            // Combines both string hashes (a null string hashes to 0 with the default comparer),
            // so two rows with equal title and detail always hash alike.
            return (EqualityComparer<string>.Default.GetHashCode(this.title) * ((-1521134295))) + EqualityComparer<string>.Default.GetHashCode(this.detail);
        }

        public override bool Equals(object obj) { if (obj is ConnectedUsersForm.SupervisorRow) { return this.Equals((ConnectedUsersForm.SupervisorRow)obj); } return false; }

        public bool Equals(ConnectedUsersForm.SupervisorRow other)
        {
            return EqualityComparer<string>.Default.Equals(this.title, other.title) && EqualityComparer<string>.Default.Equals(this.detail, other.detail);
        }

        public void Deconstruct(out string title, out string detail)
        {
            title = this.GetTitle(); detail = this.GetDetail();
        }
    }



    /// <summary>
    /// Drag state: isMouseDown is set by a left press, and isDragging only after the cursor moves
    /// more than 5 pixels vertically; the start values are screen coordinates.
    /// </summary>
    bool isDragging;
    bool isMouseDown;
    int dragStartTop;
    Point dragStartCursor;
    System.Globalization.CultureInfo culture;
    bool isExpanded;
    bool hasUsers;
    /// <summary>
    /// canDropConnections becomes true on an authorization request and false whenever a refreshed
    /// list has no users; it decides between the 2- and 3-column layout.
    /// </summary>
    bool supervisorListVisible; bool canDropConnections;
    IList<UserEntry> users;
    RuntimeService runtimeService;
    System.Threading.Thread uiThread;
    AppEventCallback eventCallback;


    ComponentResourceManager resources;
    IContainer components;
    PictureBox logoPictureBox;
    Label connectedUsersLabel;
    Panel userConnectionsPanel;
    TableLayoutPanel connectionsTable;
    ToolTip toolTip;

    [DllImport("User32.dll", EntryPoint = "GetCursorPos")]
    static extern bool GetCursorPos(ref Point point);

    public ConnectedUsersForm(RuntimeService service, System.Globalization.CultureInfo cultureInfo)
    {
        resources = new ComponentResourceManager(typeof(ConnectedUsersForm));

        runtimeService = service;
        // The constructing thread is kept so OnAppEvent can tell whether it must marshal a
        // callback.
        uiThread = System.Threading.Thread.CurrentThread;

        ApplyCulture(cultureInfo);

        // Forcing the handle lets BeginInvoke post messages even while the window has never been
        // shown or is hidden.
        this.CreateHandle();

        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;

        runtimeService.cff += new AppEventCallback(OnAppEvent);
        eventCallback = new AppEventCallback(HandleAppEvent);
    }

    /// <summary>
    /// Rebuilds every control in the new culture, then repopulates the table from the current users
    /// only when the window should be visible; hasUsers being true there guarantees users is set.
    /// </summary>
    public void ApplyCulture(System.Globalization.CultureInfo cultureInfo)
    {
        SetCulture(cultureInfo);
        BuildLayout();
        ApplyBranding();
        if (ShouldShow())
        {
            ClearTable();
            BeginRefresh();
        }
    }

    void BuildLayout()
    {
        this.Controls.Clear();
        // Handlers are removed before InitializeComponent adds them again, so the form's Load,
        // Paint and mouse events are not wired twice after a culture change.
        DetachHandlers(); InitializeComponent();
        UpdateVisibility();
    }

    void SetCulture(System.Globalization.CultureInfo cultureInfo) { culture = cultureInfo; System.Threading.Thread.CurrentThread.CurrentUICulture = culture; }

    protected override void OnResize(System.EventArgs e)
    {
        base.OnResize(e);
        // Forces the window back to Normal after any resize, so it never stays minimized or
        // maximized.
        this.WindowState = FormWindowState.Normal;
    }

    void ApplyBranding()
    {
        this.Icon = new System.Drawing.Icon(new System.IO.MemoryStream(BrandingResources.AppResources.UbiquityIcon));
        this.Text = BrandingResources.AppResources.CompanyAndRuntimeDisplayName;
        logoPictureBox.Image = Image.FromStream(new System.IO.MemoryStream(BrandingResources.AppResources.UbiquityIcon));
    }

    /// <summary>
    /// Entry point for runtimeService events; runs inline on the UI thread, otherwise queues
    /// HandleAppEvent there. Any exception, such as posting after the handle is gone, is swallowed.
    /// </summary>
    void OnAppEvent(AppEventKind kind, object data)
    {
        try
        {
            if (uiThread == System.Threading.Thread.CurrentThread)
            {
                eventCallback(kind, data);
            }
            else
            {
                BeginInvoke(eventCallback, new object[] { kind, data });
            }
        }
        catch { }
    }
    /// <summary>
    /// Only a supervisors list triggers a rebuild; the other two kinds just set flags that take
    /// effect at the next refresh or visibility check.
    /// </summary>
    void HandleAppEvent(AppEventKind kind, object data)
    {
        switch (kind)
        {
            case AppEventKind.RuntimeAccessAuthorizationRequest:
                canDropConnections = true;
                return;
            case AppEventKind.SupervisorListVisibility:
                supervisorListVisible = ((bool)data);
                return;
            case AppEventKind.SupervisorsList:
                this.ClearTable();
                var allUsers = (List<UserEntry>)data;
                // Keeps only entries whose beo is ClientCommandConnection; e.g. a list of three
                // with one match gives hasUsers true and one row.
                users = allUsers.FindAll(user => user.beo == UserStatus.ClientCommandConnection);
                hasUsers = users.Count > 0;

                if (!hasUsers)
                {
                    canDropConnections = false;
                }

                BeginRefresh();
                return;
            default:
                break;
        }
    }

    /// <summary>
    /// Queued rather than called directly, so the rebuild runs after the current message has been
    /// handled.
    /// </summary>
    void BeginRefresh() { BeginInvoke(new Action(RefreshList)); }
    /// <summary>
    /// Resets counts to zero because AddRow derives each new row index from RowCount and
    /// SetupColumns appends column styles.
    /// </summary>
    void ClearTable()
    {
        connectionsTable.Controls.Clear();
        connectionsTable.ColumnStyles.Clear();
        connectionsTable.RowStyles.Clear();
        connectionsTable.RowCount = 0;
        connectionsTable.ColumnCount = 0;
    }

    void AddUser(UserEntry user)
    {
        SupervisorRow row = this.CreateRow(user);
        AddRow(row, user);
    }
    /// <summary>
    /// When ben is set or bem equals a fixed resource string, bem is the title and ben (or a
    /// fallback string) the detail; otherwise a fixed title is used and bem becomes the detail.
    /// </summary>
    SupervisorRow CreateRow(UserEntry user)
    {
        SupervisorRow row;
        if (!string.IsNullOrEmpty(user.ben) || user.bem == ResourceStrings.GetString(-64307086))
        {
            row = new SupervisorRow();
            row.SetTitle(user.bem);
            row.SetDetail(string.IsNullOrEmpty(user.ben) ? ResourceStrings.GetString(-64307076) : user.ben);
            return row;
        }

        row = new SupervisorRow();
        row.SetTitle(ResourceStrings.GetString(-64307189));
        row.SetDetail(user.bem);
        return row;
    }
    void SetupColumns(int rowCount)
    {
        // Counts whole 25-pixel rows that fit; e.g. client height 83 and table top 3 give 3 rows,
        // so a fourth user reserves room for a vertical scroll bar.
        int visibleRows = (userConnectionsPanel.ClientSize.Height - connectionsTable.Location.Y) / 25;
        int scrollBarWidth = rowCount > visibleRows ? SystemInformation.VerticalScrollBarWidth : 0;
        int availableWidth = userConnectionsPanel.ClientSize.Width - connectionsTable.Location.X - scrollBarWidth;
        if (canDropConnections)
        {
            // Title takes what is left after the 100-pixel detail and 25-pixel button columns;
            // e.g. 296 - 3 - 0 = 293 available gives 168, while without the button column it would
            // be 193.
            int titleWidth = availableWidth - 100 - 25;

            connectionsTable.ColumnCount = 3;
            connectionsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, titleWidth));
            connectionsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));
            connectionsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 25));
        }
        else
        {
            int titleWidth = availableWidth - 100;
            connectionsTable.ColumnCount = 2;
            connectionsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, titleWidth));
            connectionsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));
        }
    }
    void AddRow(SupervisorRow row, UserEntry user)
    {
        // Reads widths from the styles SetupColumns just added, so SetupColumns must run first or
        // index 0/1 will not exist.
        int titleWidth = (int)connectionsTable.ColumnStyles[0].Width, detailWidth = (int)connectionsTable.ColumnStyles[1].Width;

        Label titleLabel = new Label
        {
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(0, 8, 0, 0),
            AutoEllipsis = true,
            Size = new Size(titleWidth, 25),
            Text = row.GetTitle()
        };
        // A tooltip with the full title is attached only when the measured text is wider than the
        // label and therefore shown with an ellipsis.
        if (TextRenderer.MeasureText(row.GetTitle(), titleLabel.Font).Width > titleLabel.Width)
        {
            toolTip.SetToolTip(titleLabel, row.GetTitle());
        }

        Label detailLabel = new Label
        {
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(0, 8, 0, 0),
            AutoEllipsis = true,
            Size = new Size(detailWidth, 25),
            Text = row.GetDetail()
        };

        connectionsTable.RowCount++;
        connectionsTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
        // The new row is the last one because ClearTable started RowCount at zero.
        int rowIndex = connectionsTable.RowCount - 1;
        connectionsTable.Controls.Add(titleLabel, 0, rowIndex);
        connectionsTable.Controls.Add(detailLabel, 1, rowIndex);
        if (canDropConnections)
        {
            // The UserEntry travels in Tag so DropButton_Click can find which connection to drop.
            PictureBox dropButton = new PictureBox
            {
                Image = (Image)resources.GetObject(ResourceStrings.GetString(-64307172)),
                Size = new Size(20, 20),
                SizeMode = PictureBoxSizeMode.CenterImage,
                Cursor = Cursors.Hand,
                Tag = user
            };

            dropButton.Click += new EventHandler(DropButton_Click);
            dropButton.MouseHover += (sender, e) => toolTip.Show(LocalizationResources.LocalizationResources_RuntimeUI.DropConnection, (sender as PictureBox));
            Panel buttonPanel = new Panel();
            buttonPanel.Controls.Add(dropButton);
            connectionsTable.Controls.Add(buttonPanel, 2, rowIndex);
        }
    }

    void Form_Load(object sender, System.EventArgs e)
    {
        int screenWidth = Screen.PrimaryScreen.WorkingArea.Width;
        int screenHeight = Screen.PrimaryScreen.WorkingArea.Height;

        // Places the window flush with the right side of the primary working area, 300 pixels
        // above its bottom, using only its width and height.
        this.Location = new Point(screenWidth - this.Width, screenHeight - 300);
    }

    /// <summary>
    /// Reshapes the window on every paint: the path keeps the full top 40-pixel band and everything
    /// right of x = 40, cutting away the left 40-pixel strip below the logo.
    /// </summary>
    void Form_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
        int notch = 40;
        Rectangle bounds = new Rectangle(0, 0, this.Width, this.Height);
        GraphicsPath path = new GraphicsPath();

        path.AddLine(bounds.Right, bounds.Top, bounds.Right, bounds.Bottom);
        path.AddLine(bounds.Right, bounds.Bottom, bounds.Left + notch, bounds.Bottom);
        path.AddLine(bounds.Left + notch, bounds.Bottom, bounds.Left + notch, bounds.Top + notch);
        path.AddLine(bounds.Left + notch, bounds.Top + notch, bounds.Left, bounds.Top + notch);
        path.AddLine(bounds.Left, bounds.Top + notch, bounds.Left, bounds.Top);
        path.AddLine(bounds.Left, bounds.Top, bounds.Right, bounds.Top);
        path.CloseAllFigures();

        this.Region = new Region(path);
    }

    void Form_MouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            isMouseDown = true;
            // Screen coordinates are used because the same handlers serve both the form and the
            // logo, whose event coordinates are relative to different controls.
            dragStartCursor = default; GetCursorPos(ref dragStartCursor);
            dragStartTop = this.Top;
        }
    }
    void Form_MouseMove(object sender, MouseEventArgs e)
    {
        if (!isMouseDown)
        {
            return;
        }

        Point cursor; cursor = default; GetCursorPos(ref cursor);
        var distance = Math.Abs(cursor.Y - dragStartCursor.Y);

        // Movement of 5 pixels or less still counts as a click; capture keeps mouse events coming
        // while the cursor leaves the window.
        if (!isDragging && distance > 5)
        {
            isDragging = true;
            this.Capture = true;
        }

        if (isDragging)
        {
            // Keeps the original cursor-to-top offset; e.g. start cursor Y 500 and Top 480 give
            // offset 20, so cursor Y 560 moves Top to 540. Only vertical movement is applied.
            this.Top = cursor.Y - (dragStartCursor.Y - dragStartTop);
        }
    }
    void Form_MouseUp(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return;
        }

        Point cursor; cursor = default; GetCursorPos(ref cursor);
        var distance = Math.Abs(cursor.Y - dragStartCursor.Y);

        // A finished drag never toggles; a press and release within 5 pixels toggles expansion.
        if (isDragging)
        {
            isDragging = false;
            this.Capture = false;
        }
        else if (distance <= 5)
        {
            SetExpanded(!isExpanded);
        }
        isMouseDown = false;
    }

    void DropButton_Click(object sender, EventArgs e)
    {
        PictureBox button = default;

        if (sender is PictureBox pictureBox) { button = pictureBox; }

        if (button == null) { return; }

        object tag = button.Tag;
        // Passes the tagged user's bel to runtimeService; an untagged button does nothing.
        if (tag != null) { var user = (UserEntry)tag; runtimeService.__nedc9668c411eddb2213a7ef1(user.bel); }
    }
    void UpdateExpansion()
    {
        // Left and width are taken before visibility changes so any auto-size width change moves
        // the left edge and keeps the right edge fixed; e.g. left 1000 growing by 286 becomes 714.
        int left = this.Left, width = this.Width;

        userConnectionsPanel.Visible = isExpanded;
        connectedUsersLabel.Visible = isExpanded;
        this.Left = left - (this.Width - width);
        Refresh();
    }

    void SetExpanded(bool expanded)
    {
        isExpanded = expanded;
        UpdateExpansion();
    }
    /// <summary>
    /// Hiding also collapses the panel, so the window reappears collapsed.
    /// </summary>
    void UpdateVisibility()
    {
        if (this.ShouldShow())
        {
            this.Show();
        }
        else
        {
            this.SetExpanded(false);
            this.Hide();
        }
    }
    /// <summary>
    /// Visible only with at least one user and with either dropping allowed or the supervisor list
    /// flag set.
    /// </summary>
    bool ShouldShow() { return canDropConnections || supervisorListVisible ? hasUsers : false; }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    void DetachHandlers()
    {
        // Removing a newly created delegate works because delegates compare equal by target and
        // method.
        this.Load -= new EventHandler(Form_Load);
        this.Paint -= new PaintEventHandler(Form_Paint);
        this.MouseDown -= new MouseEventHandler(Form_MouseDown);
        this.MouseMove -= new MouseEventHandler(Form_MouseMove);
        this.MouseUp -= new MouseEventHandler(Form_MouseUp);

        if (logoPictureBox != null)
        {
            logoPictureBox.MouseDown -= new MouseEventHandler(Form_MouseDown);
            logoPictureBox.MouseMove -= new MouseEventHandler(Form_MouseMove);
            logoPictureBox.MouseUp -= new MouseEventHandler(Form_MouseUp);
        }
    }
    void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        ComponentResourceManager formResources = new ComponentResourceManager(typeof(ConnectedUsersForm));
        logoPictureBox = new PictureBox();
        connectedUsersLabel = new Label();
        userConnectionsPanel = new Panel();
        connectionsTable = new TableLayoutPanel();
        toolTip = new ToolTip(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
        this.userConnectionsPanel.SuspendLayout();
        this.SuspendLayout();

        this.logoPictureBox.BackColor = System.Drawing.Color.Black;
        this.logoPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
        this.logoPictureBox.Location = new System.Drawing.Point(8, 8);
        this.logoPictureBox.Margin = new System.Windows.Forms.Padding(8);
        this.logoPictureBox.Name = ResourceStrings.GetString(-64307143);
        this.logoPictureBox.Size = new System.Drawing.Size(24, 24);
        this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
        this.logoPictureBox.TabIndex = 0;
        this.logoPictureBox.TabStop = false;
        this.logoPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
        this.logoPictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
        this.logoPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);

        this.connectedUsersLabel.ForeColor = System.Drawing.Color.White;
        this.connectedUsersLabel.Location = new System.Drawing.Point(40, 3);
        this.connectedUsersLabel.Name = ResourceStrings.GetString(-64306741);
        this.connectedUsersLabel.Size = new System.Drawing.Size(281, 17);
        this.connectedUsersLabel.TabIndex = 36;
        this.connectedUsersLabel.Text = LocalizationResources.LocalizationResources_RuntimeUI.ConnectedUsers;
        this.connectedUsersLabel.Visible = false;

        this.userConnectionsPanel.AutoScroll = true;
        this.userConnectionsPanel.BackColor = System.Drawing.Color.White;
        this.userConnectionsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.userConnectionsPanel.Controls.Add(this.connectionsTable);
        this.userConnectionsPanel.ForeColor = System.Drawing.SystemColors.WindowText;
        this.userConnectionsPanel.Location = new System.Drawing.Point(43, 23);
        this.userConnectionsPanel.Name = ResourceStrings.GetString(-64306721);
        this.userConnectionsPanel.Size = new System.Drawing.Size(298, 85);
        this.userConnectionsPanel.TabIndex = 37;
        this.userConnectionsPanel.Visible = false;

        this.connectionsTable.AutoSize = true;
        this.connectionsTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.connectionsTable.Location = new System.Drawing.Point(3, 3);
        this.connectionsTable.Name = ResourceStrings.GetString(-64306704);
        this.connectionsTable.Size = new System.Drawing.Size(290, 25);
        this.connectionsTable.TabIndex = 0;

        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.AutoScroll = true;
        this.AutoSize = true;
        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.BackColor = System.Drawing.Color.Black;
        this.ClientSize = new System.Drawing.Size(346, 110);
        this.ControlBox = false;
        this.Controls.Add(this.userConnectionsPanel);
        this.Controls.Add(this.connectedUsersLabel);
        this.Controls.Add(this.logoPictureBox);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Icon = ((System.Drawing.Icon)(formResources.GetObject(ResourceStrings.GetString(-64305918))));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = ResourceStrings.GetString(-64306805);
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = ResourceStrings.GetString(-64306782);
        this.TopMost = true;
        this.Load += new System.EventHandler(this.Form_Load);
        this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form_Paint);
        this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
        this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
        this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form_MouseUp);

        ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
        this.userConnectionsPanel.ResumeLayout(false);
        this.userConnectionsPanel.PerformLayout();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Order matters: visibility first, then column styles sized for users.Count, then one row per
    /// user, since AddRow depends on the column styles.
    /// </summary>
    void RefreshList() { this.UpdateVisibility(); this.SetupColumns(users.Count); foreach (var user in users) { this.AddUser(user); } }
}
