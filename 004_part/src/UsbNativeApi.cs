/*
 * Declares the platform-invoke entry points of a native library loaded from UEC/u2ec_32.dll, plus
 * registry checks on whether that USB layer may be used. The Server functions take an enumeration
 * handle from ServerCreateEnumUsbDev and device handles from ServerGetUsbDevFromHub. The
 * enumeration handle is passed back to ServerRemoveEnumUsbDev. The Client functions take a handle
 * from ClientEnumAvailRemoteDev or ClientEnumAvailRemoteDevOnServer plus an index. The three
 * static methods read one key under HKEY_LOCAL_MACHINE whose path is built from branding
 * resources, and every failure there ends in false or 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

[SupportedOSPlatform("windows")]
public sealed class UsbNativeApi
{
    //DLL Export
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerCreateEnumUsbDev(out IntPtr hEnumUsbDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerRemoveEnumUsbDev(IntPtr hEnumUsbDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerGetUsbDevFromHub(IntPtr hEnumUsbDev, IntPtr hHub, int index, out IntPtr hUsbDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerUsbDevIsHub(IntPtr hEnumUsbDev, IntPtr hUsbDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerUsbDevIsShared(IntPtr hEnumUsbDev, IntPtr hUsbDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerUsbDevIsConnected(IntPtr hEnumUsbDev, IntPtr hUsbDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerGetUsbDevName(IntPtr hEnumUsbDev, IntPtr hUsbDev, out object name);
    /// <summary>
    /// With no MarshalAs, each bool return is marshaled as a 4-byte Win32 BOOL, and each object
    /// parameter as a VARIANT.
    /// </summary>
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerShareUsbDev(IntPtr hEnumUsbDev, IntPtr hUsbDev, object netSettings, object description, bool useAuth, object password, bool useCrypt, bool useCompression);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerUnshareUsbDev(IntPtr hEnumUsbDev, IntPtr hUsbDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerDisconnectRemoteDev(IntPtr hEnumUsbDev, IntPtr hUsbDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerGetUsbDevStatus(IntPtr hEnumUsbDev, IntPtr hUsbDev, out int state, out object host);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerGetSharedUsbDevNetSettings(IntPtr hEnumUsbDev, IntPtr hUsbDev, out object netSettings);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerGetUsbDevClassCode(IntPtr hEnumUsbDev, IntPtr hUsbDev, out byte baseClass, out byte subClass, out byte protocol);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ServerUnshareAllUsbDev();
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientAddRemoteDev(IntPtr hEnumRemoteDev, int index);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientStartRemoteDev(IntPtr hEnumRemoteDev, int index, bool autoConnect, object password);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientStopRemoteDev(IntPtr hEnumRemoteDev, int index);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientRemoveRemoteDev(IntPtr hEnumRemoteDev, int index);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientGetStateRemoteDev(IntPtr hEnumRemoteDev, int index, out int state, out object host);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientGetStateSharedDevice(IntPtr hEnumRemoteDev, int index, out int state, out object host);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientEnumAvailRemoteDevOnServer(object server, out IntPtr hEnumRemoteDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientEnumAvailRemoteDev(out IntPtr hEnumRemoteDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientRemoveEnumOfRemoteDev(IntPtr hEnumRemoteDev);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientGetRemoteDevNetSettings(IntPtr hEnumRemoteDev, int index, out object netSettings);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientGetRemoteDevName(IntPtr hEnumRemoteDev, int index, out object name);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool ClientGetRemoteDevValueByName(IntPtr hEnumRemoteDev, int index, object valueName, out object value);
    /// <summary>
    /// The delegate is marshaled to a function pointer that does not keep it alive. The caller must
    /// hold a reference to the handler for as long as the library may call it.
    /// </summary>
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool SetCallBackOnChangeDevList(DeviceListChangedHandler callback);
    [DllImport("UEC/u2ec_32.dll")]
    public static extern bool CheckUsbService();

    //Public methods
    public delegate void DeviceListChangedHandler();

    /// <summary>
    /// Check if USB driver is installed
    /// </summary>
    public static bool HasRegistryFlag()
    {
        try
        {
            Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry
                .LocalMachine
                .OpenSubKey($@"SOFTWARE\{BrandingResources.AppResources.CompanyName}\{BrandingResources.AppResources.ProductName} WIN\Parameters");

            if (registryKey != null)
            {
                // Only an int equal to 1 counts as set. A missing value defaults to 0, and a value
                // stored as another type fails the cast and lands in the catch, which returns
                // false.
                return (int)registryKey.GetValue(@"UsbDriver", 0) == 1;
            }
            else
            {
                return false;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Check if USB driver is compatible
    /// </summary>
    public static bool IsSupported()
    {
        // HasRegistryFlag is checked first, so the registry is read even on newer systems.
        // Example: major version 6 with UsbDriver 1 gives true, and major 6 without it gives
        // false. Major 10 or above gives true whatever the registry holds.
        return HasRegistryFlag() || !(Environment.OSVersion.Version.Major < 10);
    }

    public static int GetRegistryMode()
    {
        try
        {
            // A missing key makes ?. yield null and ?? supply 0. A value stored as another type
            // throws on the cast, and the catch returns 0.
            int x = (int)(Microsoft.Win32.Registry.LocalMachine.OpenSubKey($@"SOFTWARE\{BrandingResources.AppResources.CompanyName}\{BrandingResources.AppResources.ProductName} WIN\Parameters")?.GetValue(@"UefStatus", 0) ?? 0);
            {
                // A zero or absent UefStatus becomes 1 when UsbDriver is 1, which reads the same
                // key a second time. Any nonzero value is returned as stored. Example: UefStatus 0
                // with UsbDriver 1 gives 1, and UefStatus 2 gives 2 regardless.
                if (x == 0)
                {
                    if (HasRegistryFlag())
                    {
                        return 1;
                    }
                    return x;
                }
                return x;
            }
        }
        catch (Exception)
        {
            return 0;
        }
    }
}
