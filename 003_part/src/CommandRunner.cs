/*
 * Parses a command line against a usage text built from resource strings, then hands the one
 * matched command to a ClientBase. Run gives the usage text and the arguments to Docopt and tests
 * the parsed keys in a fixed order, so the first true key wins and later branches never run. Query
 * commands print their value only when the client reports success, and return the result enum as
 * an int. Action commands return 0. A result that matches no key is logged and echoed, and
 * SkipArguments is a separate helper that trims leading arguments.
 */
using BrandingResources;
using DocoptNet;
using System;
using System.Collections.Generic;
using Serilog;

internal sealed class CommandRunner
{
    /// <summary>
    /// Set only by the constructor and used by every branch of Run, so one client instance serves
    /// every call.
    /// </summary>
    private ClientBase client;

    /// <summary>
    /// Docopt parses against this exact text, so the patterns it holds decide which keys exist in
    /// the dictionary Run reads. Each command line has the same shape: one shared prefix resource,
    /// the executable name from AppResources.RuntimeCliFileName, a per-command resource and a
    /// newline. Changing the executable name therefore changes every usage line without touching
    /// the patterns. The extra Environment.NewLine after the last command line leaves a blank line
    /// before the block of resource lines that follows.
    /// </summary>
    private readonly string usage = string.Concat(new string[]
    {
        AppResources.ProductDisplayName,
        ResourceStringLoader.GetString(1742157879), Environment.NewLine,
        ResourceStringLoader.GetString(1742157836), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158837), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158820), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158792), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158790), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158766), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158724), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158694), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158577), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158559), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158515), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158430), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158393), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158381), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158366), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742158340), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742145002), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742144988), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742144974), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742144912), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742144894), Environment.NewLine,
        ResourceStringLoader.GetString(1742158843), AppResources.RuntimeCliFileName, ResourceStringLoader.GetString(1742144869), Environment.NewLine,
        Environment.NewLine,
        ResourceStringLoader.GetString(1742144845), Environment.NewLine,
        ResourceStringLoader.GetString(1742144826), Environment.NewLine,
        ResourceStringLoader.GetString(1742144749), Environment.NewLine,
        ResourceStringLoader.GetString(1742144657), Environment.NewLine,
        ResourceStringLoader.GetString(1742144590), Environment.NewLine,
        ResourceStringLoader.GetString(1742145477), Environment.NewLine,
        ResourceStringLoader.GetString(1742145384), Environment.NewLine,
        ResourceStringLoader.GetString(1742145282), Environment.NewLine,
        ResourceStringLoader.GetString(1742145141), Environment.NewLine,
        ResourceStringLoader.GetString(1742145056), Environment.NewLine,
        ResourceStringLoader.GetString(1742143965), Environment.NewLine,
        ResourceStringLoader.GetString(1742143863), Environment.NewLine,
        ResourceStringLoader.GetString(1742143765), Environment.NewLine,
        ResourceStringLoader.GetString(1742143652), Environment.NewLine,
        ResourceStringLoader.GetString(1742143568), Environment.NewLine,
        ResourceStringLoader.GetString(1742143516), Environment.NewLine,
        ResourceStringLoader.GetString(1742144457), Environment.NewLine,
        ResourceStringLoader.GetString(1742144373), Environment.NewLine,
        ResourceStringLoader.GetString(1742144288), Environment.NewLine,
        ResourceStringLoader.GetString(1742144199), Environment.NewLine,
        ResourceStringLoader.GetString(1742144111), Environment.NewLine,
        ResourceStringLoader.GetString(1742144036), Environment.NewLine,
        ResourceStringLoader.GetString(1742147036), Environment.NewLine,
        ResourceStringLoader.GetString(1742146954), Environment.NewLine,
        ResourceStringLoader.GetString(1742146875), Environment.NewLine,
        ResourceStringLoader.GetString(1742146805), Environment.NewLine,
        ResourceStringLoader.GetString(1742146720), Environment.NewLine,
        ResourceStringLoader.GetString(1742146655), Environment.NewLine,
        ResourceStringLoader.GetString(1742146588), Environment.NewLine,
        Environment.NewLine
    });

    /// <summary>
    /// Stores the client that every branch of Run dispatches to.
    /// </summary>
    public CommandRunner(ClientBase client)
    {
        this.client = client;
    }

    public int Run(string[] args)
    {
        // Help is on and AppVersionInfo.versionText is passed as the version. With exit set to
        // true, Docopt prints help, version and parse-error output itself and ends the process
        // instead of returning, so the branches below only see a successful parse. With
        // optionsFirst false, options may also appear after positional arguments.
        IDictionary<string, ValueObject> dictionary = new Docopt().Apply(usage, args, true, AppVersionInfo.versionText, false, true);
        // The first key that is true returns, so if a pattern could set two command keys at once,
        // only the earlier branch runs. Connect and Disconnect give nothing back, so these
        // branches return 0.
        if (dictionary[ResourceStringLoader.GetString(1742147545)].IsTrue)
        {
            client.Connect();
            return 0;
        }
        if (dictionary[ResourceStringLoader.GetString(1742147529)].IsTrue)
        {
            client.Disconnect();
            return 0;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147514)].IsTrue)
        {
            // The result enum is also the return value. The value is printed only on
            // ExitCode.Success, and whatever code comes back is returned as its int. The status,
            // anonymous-id and two assistance branches below follow the same shape.
            ExitCode exitCode = client.GetExitCode(out var value);
            if (exitCode == ExitCode.Success)
            {
                Console.WriteLine(value);
            }

            return (int)exitCode;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147473)].IsTrue)
        {
            ControlCenterStatus status = client.GetControlCenterStatus(out var value);
            if (status == ControlCenterStatus.Success)
            {
                Console.WriteLine(value);
            }

            return (int)status;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147440)].IsTrue)
        {
            AnonymousIdResult idResult = client.GetAnonymousId(out var value);
            if (idResult == AnonymousIdResult.Success)
            {
                Console.WriteLine(value);
            }

            return (int)idResult;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147417)].IsTrue)
        {
            // The three option values are read in a fixed order and passed as one array. Casting a
            // null object to string yields null, so an option Docopt left unset becomes a null
            // entry rather than an exception.
            ExportResult exportResult = client.Export(new[]
            {
                (string)dictionary[ResourceStringLoader.GetString(1742147397)].Value!,
                (string)dictionary[ResourceStringLoader.GetString(1742147380)].Value!,
                (string)dictionary[ResourceStringLoader.GetString(1742147365)].Value!
            });
            return (int)exportResult;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147341)].IsTrue)
        {
            AssistanceEligibility eligibility = client.GetAssistanceEligibility(out var value);
            if (eligibility == AssistanceEligibility.Success)
            {
                Console.WriteLine(value);
            }

            return (int)eligibility;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147304)].IsTrue)
        {
            AssistanceStatus assistanceStatus = client.GetAssistanceStatus(out var value);
            if (assistanceStatus == AssistanceStatus.Success)
            {
                Console.WriteLine(value);
            }

            return (int)assistanceStatus;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147277)].IsTrue)
        {
            // Check's result is returned as the code directly, with nothing printed.
            return (int)client.Check();
        }

        if (dictionary[ResourceStringLoader.GetString(1742147253)].IsTrue)
        {
            // Only the first value decides whether the request has arguments. When it is null the
            // client gets an empty array; otherwise it gets a three-element array in the order
            // shown, whose second and third entries may still be null.
            RequestResult requestResult = client.SendRequest((dictionary[ResourceStringLoader.GetString(1742147231)].Value == null)
                ? Array.Empty<string>()
                : new string[3]
                {
                    (string)dictionary[ResourceStringLoader.GetString(1742147231)].Value!,
                    (string)dictionary[ResourceStringLoader.GetString(1742147210)].Value!,
                    (string)dictionary[ResourceStringLoader.GetString(1742147194)].Value!
                });
            return (int)requestResult;
        }

        // Two separate keys lead to the same Start call, so either command form starts the client.
        if (dictionary[ResourceStringLoader.GetString(1742147182)].IsTrue || dictionary[ResourceStringLoader.GetString(1742147155)].IsTrue)
        {
            client.Start();
            return 0;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147141)].IsTrue)
        {
            client.Stop();
            return 0;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147120)].IsTrue)
        {
            client.Restart();
            return 0;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147111)].IsTrue)
        {
            client.Reload();
            return 0;
        }

        if (dictionary[ResourceStringLoader.GetString(1742147082)].IsTrue)
        {
            client.Refresh();
            return 0;
        }

        if (dictionary[ResourceStringLoader.GetString(1742146045)].IsTrue)
        {
            client.ShowStatus();
            return 0;
        }

        if (dictionary[ResourceStringLoader.GetString(1742146028)].IsTrue)
        {
            // The single value read here is passed to GetDisplayKind. The kind's display text is
            // printed and its numeric value returned, so the return code carries the result even
            // if the output is ignored.
            string text = (string)dictionary[ResourceStringLoader.GetString(1742145993)].Value!;
            DisplayKind displayKind = client.GetDisplayKind(text);
            Console.WriteLine(EnumDisplayExtensions.ToDisplayText(displayKind));
            return (int)displayKind;
        }

        if (dictionary[ResourceStringLoader.GetString(1742145976)].IsTrue)
        {
            // Unlike the query branches above, the display name is printed for every outcome, not
            // just success, and the enum value becomes the return code.
            CertificateInfo certificateInfo = client.GetCertificateInfo();
            Console.WriteLine(EnumExtensions.ToDisplayName(certificateInfo));
            return (int)certificateInfo;
        }

        // Reached only when no tested key is true. The raw arguments are joined with one separator
        // resource, written both to the error log and to the console, and 0 is returned.
        Log.Logger.Error(ResourceStringLoader.GetString(1742145959) + string.Join(ResourceStringLoader.GetString(1742154207), args));
        Console.WriteLine(ResourceStringLoader.GetString(1742145922) + string.Join(ResourceStringLoader.GetString(1742154207), args));
        return 0;
    }

    /// <summary>
    /// Returns a new array holding args from index count onward. For example, args of length 5 and
    /// count 2 give an array of length 3 holding args[2], args[3] and args[4]. count must lie
    /// between 0 and args.Length: count equal to the length gives an empty array, while a larger
    /// count makes the size negative and the allocation throws.
    /// </summary>
    public static string[] SkipArguments(string[] args, int count)
    {
        string[] result = new string[args.Length - count];
        Array.Copy(args, count, result, 0, args.Length - count);
        return result;
    }
}
