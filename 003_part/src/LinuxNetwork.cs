/*
 * Linux helpers for the runtime. Interface address and netmask come from ioctl calls on a
 * throwaway datagram socket. Processes are started, waited on and killed by matching their names
 * against a substring, and some calls also check the text of a per-process file. Memory comes from
 * SettingsReader and disk space from DriveInfo. The distribution is detected by running a command
 * and matching its lowercased output. UserProvider returns a single entry for the current
 * environment user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using static dje_zUSDEL6J25XYMMT5B5ZF3DJGS96WQ_ejd;

[SupportedOSPlatform("linux")]
static class LinuxNetwork
{
    /// <summary>
    /// Linux ioctl request numbers for reading an interface's netmask and its IPv4 address into the
    /// request's address part.
    /// </summary>
    const int SiocGifNetmask = 0x891B;
    const int SiocGifAddr = 0x8915;

    public static uint GetNetmask(string interfaceName)
    {
        nint handle = default;
        InterfaceRequest request;
        request = default(InterfaceRequest);

        // The socket only supplies a descriptor for the ioctl and is closed right after the call.
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP);
        request.Name = interfaceName;
        // Gives the address part of the request an 8-byte buffer before the kernel writes into it.
        request.Address.dje_zMCWWU9BBT27TSP2_ejd = new byte[8];

        handle = socket.Handle;
        Ioctl(handle.ToInt32(), SiocGifNetmask, ref request);
        socket.Close();

        // The result is read back as a uint from the address field after the ioctl.
        uint result = request.Address.dje_z9AGQF2ZMEB5JXXZ_ejd;

        return result;
    }

    public static uint GetIpAddress(string interfaceName)
    {
        nint handle = default;
        InterfaceRequest request;
        request = default(InterfaceRequest);

        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP);
        request.Name = interfaceName;
        request.Address.dje_zMCWWU9BBT27TSP2_ejd = new byte[8];

        handle = socket.Handle;
        Ioctl(handle.ToInt32(), SiocGifAddr, ref request);
        socket.Close();

        uint result = request.Address.dje_z9AGQF2ZMEB5JXXZ_ejd;

        return result;
    }

    public static bool StartProcess(string fileName)
    {
        // The overloads all end in the three-argument version. Empty arguments and a null
        // environment mean the child inherits this process's environment unchanged.
        bool started = StartProcess(fileName, string.Empty, null);
        return started;
    }

    public static bool StartProcess(string fileName, IDictionary<string, string> environment)
    {
        string file = fileName;
        string arguments = string.Empty;
        IDictionary<string, string> variables = environment;
        bool started = StartProcess(file, arguments, variables);
        return started;
    }

    /// <summary>
    /// Returns true once the child starts, not when it finishes. Any exception from setup or Start
    /// gives false.
    /// </summary>
    public static bool StartProcess(string fileName, string arguments, IDictionary<string, string> environment)
    {
        try
        {
            var process =
            new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    UseShellExecute = false,
                    FileName = fileName,
                    Arguments = arguments,
                    CreateNoWindow = true,
                }
            };

            // Disposing the Process object releases only this process's handle; the started child
            // keeps running.
            using (process)
            {
                if (environment != null)
                {
                    foreach (KeyValuePair<string, string> variable in environment)
                    {
                        process.StartInfo.EnvironmentVariables[variable.Key] = variable.Value;
                    }
                }

                process.Start();
            }
        }
        catch
        {
            // failed
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only the first process whose name contains the substring is waited on. It returns true if
    /// that process is still running after the timeout, and false if it exited or nothing matched.
    /// </summary>
    public static bool WaitForProcessExit(string name, uint timeMs)
    {
        foreach (Process process in Process.GetProcesses())
        {
            if (process.ProcessName.Contains(name))
            {
                // The uint timeout is cast to int. uint.MaxValue becomes -1, which WaitForExit
                // treats as waiting forever.
                bool stillRunning = !process.WaitForExit((int)timeMs);
                return stillRunning;
            }
        }

        return false; // notrunning
    }

    public static bool WaitForProcessByContent(string name, string content, uint timeMs)
    {
        foreach (Process process in Process.GetProcesses())
        {
            if (process.ProcessName.Contains(name))
            {
                // The path is built from two resource strings around the process id. If the file
                // cannot be read, for example because the process just exited, the exception
                // propagates to the caller.
                string path = $"{ResourceStringLoader.GetString(1742158003)}{process.Id}{ResourceStringLoader.GetString(1742157998)}";
                string text = File.ReadAllText(path);
                if (text.Contains(content))
                {
                    bool stillRunning = !process.WaitForExit((int)timeMs);
                    return stillRunning;
                }
            }
        }

        return false; // notrunning
    }

    /// <summary>
    /// Kills every matching process whose file text contains content, not just the first. It
    /// returns true whether or not anything was killed.
    /// </summary>
    public static bool KillProcessesByContent(string name, string content)
    {
        foreach (Process process in Process.GetProcesses())
        {
            if (process.ProcessName.Contains(name))
            {
                string path = $"{ResourceStringLoader.GetString(1742158003)}{process.Id}{ResourceStringLoader.GetString(1742157998)}";
                string text = File.ReadAllText(path);
                if (text.Contains(content))
                    process.Kill();
            }
        }

        return true;// killed
    }

    public static bool KillProcessesByName(string name)
    {
        // Unlike the substring checks above, GetProcessesByName matches the exact process name.
        Process[] processes = Process.GetProcessesByName(name);
        foreach (Process process in processes)
        {
            process.Kill();
        }

        return true;// killed
    }

    public static void GetMemory(out ulong available, out ulong total)
    {
        SettingsReader reader = new SettingsReader();
        long totalValue = reader.FirstValue();
        long availableValue = reader.SecondValue();

        // The reader's values are in kilobytes. For example, 2048 becomes 2097152 bytes.
        total = (ulong)totalValue * 1024; // kB -> Bytes
        available = (ulong)availableValue * 1024; // kB -> Bytes
    }

    public static void GetDiskSpace(out ulong avail, out ulong total)
    {
        // Reports on the filesystem that contains LinuxPaths.RootPath.
        var drive = new DriveInfo(LinuxPaths.RootPath);
        avail = (ulong)drive.AvailableFreeSpace;
        total = (ulong)drive.TotalFreeSpace;
    }

    public static uint GetCurrentProcessId()
    {
        var process = Process.GetCurrentProcess();
        uint id = (uint)process.Id;
        return id;
    }

    public static uint GetZeroValue()
    {
        return 0;
    }

    public static string GetTempDirectory()
    {
        string path = Path.GetTempPath();
        return path;
    }

    public static uint GetZeroCountValue()
    {
        return 0;
    }

    public static Platform2.DistroFamily DetectDistribution()
    {
        var process = Process.Start(new ProcessStartInfo(ResourceStringLoader.GetString(1742157983), ResourceStringLoader.GetString(1742157963))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        });

        // stdout is read on a separate task so a full pipe cannot block the child while this
        // thread waits.
        var getOutputAsyncRead = Task.Factory.StartNew(() =>
        {
            string text = process.StandardOutput.ReadToEnd();
            return text;
        });

        process.WaitForExit(1000);
        // Result blocks until the child closes stdout, regardless of the 1-second WaitForExit
        // above.
        string output = getOutputAsyncRead.Result;

        // The checks run in order and the first match wins. Output matching both this string and a
        // later one yields 1. If none match, the result is 0.
        if (output.ToLower().Contains(ResourceStringLoader.GetString(1742157954)))
            return (Platform2.DistroFamily)1;

        if (output.ToLower().Contains(ResourceStringLoader.GetString(1742157948)))
            return (Platform2.DistroFamily)4;

        if (output.ToLower().Contains(ResourceStringLoader.GetString(1742157930)))
            return (Platform2.DistroFamily)3;

        if (output.ToLower().Contains(ResourceStringLoader.GetString(1742157913)) ||
            output.ToLower().Contains(ResourceStringLoader.GetString(1742157906)) ||
            output.ToLower().Contains(ResourceStringLoader.GetString(1742157903)))
            return (Platform2.DistroFamily)2;

        return (Platform2.DistroFamily)0;
    }

    /// <summary>
    /// Each method returns one user with id 0 and the current Environment.UserName.
    /// </summary>
    internal static class UserProvider
    {
        public static UserInfo CreateDefaultUser()
        {
            UserInfo user = new UserInfo
            {
                cew = 0,
                cex = ResourceStringLoader.GetString(1742158024),
                cey = Environment.UserName,
            };

            return user;
        }

        public static List<UserInfo> GetUsers()
        {
            List<UserInfo> users = new List<UserInfo>();

            // The same shape as CreateDefaultUser, but with a different resource string and with
            // cez set to true.
            UserInfo user = new UserInfo();

            user.cew = 0;
            user.cex = ResourceStringLoader.GetString(1742158022);
            user.cey = Environment.UserName;
            user.cez = true;
            users.Add(user);

            return users;
        }
    }
}
