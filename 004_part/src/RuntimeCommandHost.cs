/*
 * Relays command-line options to an already running service by forwarding host commands through
 * MessageHookService, and waits for an answer when an option needs one. One shared instance runs a
 * hidden, fully transparent MessageRelayForm whose message loop keeps the process alive.
 * ProcessCommands matches the ServiceCallback signature and forwards each recognized option; for
 * query-style options it also passes the relay form's window handle and starts a countdown.
 * HandleReply stores the answer in receiveValue and exits the application, after which
 * GetConnectionState reads it. When no option needs a reply, ProcessCommands exits at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Serilog;

/// <summary>
/// コマンドライン引数を常駐サービスへ中継するクラス
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class RuntimeCommandHost
{
    /// <summary>
    /// Created eagerly and returned by GetInstance, so every caller shares receiveValue and the
    /// relay form.
    /// </summary>
    private static readonly RuntimeCommandHost runtimeCommandHost = new RuntimeCommandHost();

    MessageRelayForm messageRelayForm;
    /// <summary>
    /// Holds the result of the last reply and is 0 until set. Export and assistance requests preset
    /// it to 1 before sending, so it stays 1 if no reply overwrites it.
    /// </summary>
    int receiveValue;

    private static void OnCommandsStarting() { }
    private static void OnExiting() { }

    public static RuntimeCommandHost GetInstance()
    {
        return runtimeCommandHost;
    }

    public void RunHostForm(string[] args)
    {
        // Hidden with zero opacity, so the form only supplies a window handle and a message loop;
        // Application.Run blocks until ExitApplication is called.
        messageRelayForm = new MessageRelayForm(this, args) { Visible = false, Opacity = 0d };
        Application.Run(messageRelayForm);
    }

    public void HandleReply(HostCommand command, nint value)
    {
        // In a 64-bit process, IntPtr.ToInt32 throws OverflowException when value lies outside the
        // Int32 range, and here that happens before any case is reached.
        var info = "Command()" + "IPCMessage; " + command.ToString() + "; value; " + value.ToInt32().ToString();
        Log.Logger.Verbose(info);
        // A command not listed here changes nothing and leaves the message loop running.
        switch (command)
        {
            case HostCommand.IsRuntimeConnectedReply:
                {
                    // Any value other than 1 is stored as 0.
                    receiveValue = value.ToInt32() == 1 ? 1 : 0; //0or1で来る
                    ExitApplication();
                    break;
                }

            case HostCommand.IsControlCenterConnectedReply:
                {
                    receiveValue = value.ToInt32();
                    ExitApplication();
                    break;
                }
            case HostCommand.ExportConnectionLogReply:
                {
                    // The mapping is inverted: a reply of 1 stores 0, and anything else stores 1.
                    receiveValue = value.ToInt32() == 1 ? 0 : 1; //実行の有無が来る
                    ExitApplication();
                    break;
                }
            case HostCommand.GetAnonymousIDReply:
                {
                    receiveValue = value.ToInt32();
                    ExitApplication();
                    break;
                }
            case HostCommand.GetAnonymousPasswordReply:
                {
                    receiveValue = value.ToInt32();
                    ExitApplication();
                    break;
                }
            case HostCommand.CanRequestAssistanceReply:
                {
                    receiveValue = value.ToInt32();
                    ExitApplication();
                    break;
                }
            case HostCommand.RequestAssistanceReply:
                {
                    receiveValue = value.ToInt32();
                    ExitApplication();
                    break;
                }
            case HostCommand.CloseAssistanceReply:
                {
                    receiveValue = value.ToInt32();
                    ExitApplication();
                    break;
                }
        }
    }

    #region parameters

    /// <summary>
    /// Read after RunHostForm returns; it holds whatever the last reply or preset left, mapped as
    /// in HandleReply.
    /// </summary>
    public int GetConnectionState()
    {
        return receiveValue;
    }


    #endregion

    //2つめの配列はパラメータ情報
    internal delegate bool ServiceCallback(RuntimeCommandHost sender, string[] args);
    public static bool ProcessCommands(RuntimeCommandHost sender, string[] args)
    {
        // Each argument is compared against every option name below by exact, case-sensitive
        // equality, each test on its own, so several options in one call all run in order.
        Log.Logger.Verbose("ProcessArguments()" + string.Join(";", args));
        OnCommandsStarting();

        sender.messageRelayForm.Visible = false;
        // With no arguments the call behaves as a single OnTop option.
        if (args.Length == 0)
            args = new string[1] { "OnTop" }; //もし引数が無いときは OnTop として扱う

        // Stays true only if every option is fire-and-forget; any option that waits for a reply
        // sets it false so the process keeps running.
        bool resultfPermit = true;

        foreach (var option in args)
        {
            if (option == "-when")
            {
                WindowsNetworkApi.IsInvalidHandle();
                Console.WriteLine(AppVersionInfo.versionText);
            }
            if (option == "OnTop")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.OnTop);
            }

            if (option == "Connect")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.Connect);
            }

            if (option == "Disconnect")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.Disconnect);
            }

            if (option == "Quit")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.Quit);

            }

            if (option == "isRuntimeConnected")
            {
                // Commands that expect a reply start the relay form's countdown and send the
                // form's window handle along with the command.
                sender.messageRelayForm.StartCountdown(1);

                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.IsRuntimeConnected, sender.GetWindowHandle());
                resultfPermit = false;
            }
            if (option == "-isCenterConnected")
            {
                sender.messageRelayForm.StartCountdown(1);
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.IsControlCenterConnected, sender.GetWindowHandle());
                resultfPermit = false;
            }

            if (option == "ShowKeyboard")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.ShowKeyboard);
            }

            if (option == "HideKeyboard")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.HideKeyboard);
            }

            if (option == "ShowChat")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.ShowChat);
            }

            if (option == "HideChat")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.HideChat);
            }

            if (option == "-exportConnectionLog")
            {

                // Takes the three arguments after the first occurrence of the option; for example
                // {-exportConnectionLog, a, b, c} gives [a, b, c]. With fewer than three
                // following, the list stays empty and the file holds only the command number. The
                // outer loop also visits those three values as options, so a value equal to an
                // option name runs that option as well.
                List<string> list = new List<string>();
                for (int i = 0; i < args.Length; ++i)
                    if (args[i] == option && i + 3 < args.Length)
                    {
                        list.Add(args[i + 1]);
                        list.Add(args[i + 2]);
                        list.Add(args[i + 3]);
                        break;
                    }
                // If the file cannot be written, nothing is sent and resultfPermit keeps its
                // previous value.
                if (RuntimeCommandHost.WriteParameterFile(HostCommand.ExportConnectionLog, list))
                {
                    sender.messageRelayForm.StartCountdown(60);
                    sender.receiveValue = 1; //送る前にセットしておく
                    MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.ExportConnectionLog, sender.GetWindowHandle());
                    resultfPermit = false;
                }

            }

            // These two wait for a reply without starting a countdown.
            if (option == "-getAnonymousID")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.GetAnonymousID, sender.GetWindowHandle());
                resultfPermit = false;
            }

            if (option == "-getAnonymousPassword")
            {
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.GetAnonymousPassword, sender.GetWindowHandle());
                resultfPermit = false;
            }

            if (option == "-canRequestAssistance")
            {
                sender.messageRelayForm.StartCountdown(1);

                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.CanRequestAssistance, sender.GetWindowHandle());
                resultfPermit = false;
            }
            if (option == "-requestAssistance")
            {

                List<string> list = new List<string>();
                for (int i = 0; i < args.Length; ++i)
                    if (args[i] == option && i + 3 < args.Length)
                    {
                        list.Add(args[i + 1]);
                        list.Add(args[i + 2]);
                        list.Add(args[i + 3]);
                        break;
                    }
                //もしParameterファイルが作成できたら
                if (RuntimeCommandHost.WriteParameterFile(HostCommand.RequestAssistance, list))
                {
                    // This is the longest countdown of all the options.
                    sender.messageRelayForm.StartCountdown(300);
                    sender.receiveValue = 1; //送る前にセットしておく

                    MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.RequestAssistance, sender.GetWindowHandle());
                    resultfPermit = false;
                }

            }

            if (option == "-closeAssistance")
            {
                sender.messageRelayForm.StartCountdown(1);
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.CloseAssistance, sender.GetWindowHandle());
                resultfPermit = false;
            }
            if (option == "-installUSB")
            {
                sender.messageRelayForm.StartCountdown(1);
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.InstallUSB, sender.GetWindowHandle());
                resultfPermit = false;
            }
            if (option == "-uninstallUSB")
            {
                sender.messageRelayForm.StartCountdown(1);
                MessageHookService.GetInstance().ForwardSystemMessage(HostCommand.UninstallUSB, sender.GetWindowHandle());
                resultfPermit = false;
            }
        }//foreach

        // Returns true when exit was requested here, and false when the process must wait for a
        // reply.
        if (resultfPermit)
            ExitApplication(); //通信の必要がない処理はここで終了
        return resultfPermit;
    }


    /// <summary>
    /// Handle of the relay form, sent with every command that expects a reply.
    /// </summary>
    private nint GetWindowHandle()
    {
        return messageRelayForm.GetHandle();
    }

    /// <summary>
    /// パラメータファイルを作る
    /// </summary>
    /// <param name="message"></param>
    /// <param name="list"></param>
    /// <returns></returns>
    private static bool WriteParameterFile(HostCommand message, List<string> list)
    {
        var path = string.Empty;

        try
        {
            // Path.Combine with a bare computer name gives a relative path, so the file goes into
            // a folder named after the computer under the current directory. That folder must
            // already exist, or AppendText throws and the method returns false.
            path = Path.Combine(WindowsNetworkApi.GetComputerName(), "ExecCommand.param");

            // Deleting first makes AppendText start an empty file instead of appending to an old
            // one.
            if (File.Exists(path))
                File.Delete(path);

            using (var tw = File.AppendText(path))
            {
                // The first line is the command's numeric value, followed by one line per
                // parameter.
                tw.WriteLine((uint)message);
                foreach (var cnt in list)
                    tw.WriteLine(cnt);
                tw.Flush(); //ファイルストリームを出力してバッファーもクリアする。
                tw.Close();
            }

            return true;
        }
        catch
        {

        }

        // Any exception from building the path, deleting or writing ends here as false.
        return false;
    }

    /// <summary>
    /// アプリケーションを終了する
    /// </summary>
    public static void ExitApplication()
    {
        // Application.Exit closes the relay form and ends the Application.Run call in RunHostForm.
        OnExiting();
        Application.Exit();
    }
}
