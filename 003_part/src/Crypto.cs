using System;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Threading;
using System.Collections.Generic;
using Serilog;

internal sealed class KeyBytes
{
	/// <summary>
	/// Returns a 32-byte key derived from the text.
	/// </summary>
	public static byte[] ToKeyBytes(string text)
	{
		byte[] array = new byte[32];
		NativeCrypto.DeriveKey(text, ref array);
		return array;
	}

	public static void ProcessBuffer(ref byte[] buffer, int offset, int count)
	{
		NativeCrypto.FillRandomBytes(ref buffer, offset, count);
	}
}

[SupportedOSPlatform("windows")]
internal sealed class RemoteAssistanceClient : ClientBase, IDisposable
{
	private bool disposed;

	private readonly AutoResetEvent replyEvent = new AutoResetEvent(initialState: false);

	private int replyValue;

	private readonly HookListenerBase listener;

	public RemoteAssistanceClient(HookListenerBase hookListener)
	{
		listener = hookListener;
		listener.AddReplyHandler(new ReplyHandler(OnReply));
	}

	public override void Start()
	{
		bool flag = listener.SendCommand(Command.OnTop);
	}

	public override void Connect()
	{
		bool flag = listener.SendCommand(Command.Connect);
	}

	public override void Disconnect()
	{
		bool flag = listener.SendCommand(Command.Disconnect);
	}

	public override void Stop()
	{
		bool flag = listener.SendCommand(Command.Quit);
	}

	public override ExitCode GetExitCode(out int connected)
	{
		connected = 0;
		try
		{
			connected = SendAndWait(Command.IsRuntimeConnected);
			return ExitCode.Success;
		}
		catch (ClientException)
		{
			return ExitCode.CommunicationError;
		}
	}

	public override ControlCenterStatus GetControlCenterStatus(out int connected)
	{
		connected = 0;
		try
		{
			connected = SendAndWait(Command.IsControlCenterConnected);
			return ControlCenterStatus.Success;
		}
		catch (ClientException)
		{
			return ControlCenterStatus.CommunicationError;
		}
	}

	public override void Restart()
	{
		bool flag = listener.SendCommand(Command.ShowKeyboard);
	}

	public override void Reload()
	{
		bool flag = listener.SendCommand(Command.HideKeyboard);
	}

	public override void Refresh()
	{
		bool flag = listener.SendCommand(Command.ShowChat);
	}

	public override void ShowStatus()
	{
		bool flag = listener.SendCommand(Command.HideChat);
	}

	public override ExportResult Export(string[] arguments)
	{
		try
		{
			var list = new List<string>();
			// The arguments are forwarded only when at least three are given, and then only the
			// first three. With fewer, the command is sent with an empty list. The export waits up
			// to 60 seconds.
			if (arguments.Length >= 3)
			{
				list.Add(arguments[0]);
				list.Add(arguments[1]);
				list.Add(arguments[2]);
			}
			return (SendAndWait(Command.ExportConnectionLog, list, 60000) != 0) ? ExportResult.Failed : ExportResult.Success;
		}
		catch (ClientException)
		{
			return ExportResult.CommunicationError;
		}
	}

	/// <summary>
	/// Only administrators can set this, and the password must pass the strength check before it is
	/// stored.
	/// </summary>
	public override DisplayKind GetDisplayKind(string password)
	{
		if (!SystemUtilities.IsAdministrator())
		{
			return DisplayKind.NotAdministrator;
		}
		string text = password;
		if (!PasswordPolicy.MeetsComplexityRules(text))
		{
			return DisplayKind.WeakPassword;
		}
		var secretStore = new SecretStore();
		secretStore.SetPassword(password);
		return DisplayKind.Success;
	}

	public override CertificateInfo GetCertificateInfo()
	{
		if (!SystemUtilities.IsAdministrator())
		{
			return CertificateInfo.NotAdministrator;
		}
		var secretStore = new SecretStore();
		// Storing an empty string clears the offline password.
		secretStore.SetPassword(string.Empty);
		return CertificateInfo.Success;
	}

	public override AnonymousIdResult GetAnonymousId(out string credentials)
	{
		credentials = string.Empty;
		try
		{
			// -1 means failure and 0 means rejection. The password is only requested once a
			// nonzero ID has come back.
			int num = SendAndWait(Command.GetAnonymousID);
			if (num != -1)
			{
				if (num == 0)
				{
					return AnonymousIdResult.Rejected;
				}
				int num2 = SendAndWait(Command.GetAnonymousPassword);
				if (num2 == -1)
				{
					return AnonymousIdResult.Failed;
				}
				if (num2 == 0)
				{
					return AnonymousIdResult.Rejected;
				}
				// The credentials are the ID and the password joined by a resource separator. On
				// every non-success path they stay empty.
				credentials = num + ResourceStringLoader.GetString(1742148715) + num2;
				return AnonymousIdResult.Success;
			}
			return AnonymousIdResult.Failed;
		}
		catch (ClientException)
		{
			return AnonymousIdResult.CommunicationError;
		}
	}

	public override AssistanceEligibility GetAssistanceEligibility(out int eligibility)
	{
		eligibility = 0;
		try
		{
			int num = SendAndWait(Command.CanRequestAssistance);
			if (num != -1)
			{
				eligibility = num;
				return AssistanceEligibility.Success;
			}
			return AssistanceEligibility.Failed;
		}
		catch (ClientException)
		{
			return AssistanceEligibility.CommunicationError;
		}
	}

	public override AssistanceStatus GetAssistanceStatus(out int status)
	{
		status = 0;
		try
		{
			int num = SendAndWait(Command.RequestAssistanceStatusRequest);
			if (num != -1)
			{
				status = num;
				return AssistanceStatus.Success;
			}
			return AssistanceStatus.Failed;
		}
		catch (ClientException)
		{
			return AssistanceStatus.CommunicationError;
		}
	}

	public override RequestResult SendRequest(string[] arguments)
	{
		try
		{
			var list = new List<string>();
			if (arguments.Length >= 3)
			{
				list.Add(arguments[0]);
				list.Add(arguments[1]);
				list.Add(arguments[2]);
			}
			// The request waits up to 120 seconds. -1 is failure, 0 is rejection, and any other
			// value counts as success.
			switch (SendAndWait(Command.RequestAssistance, list, 120000))
			{
			case -1:
				return RequestResult.Failed;
			case 0:
				return RequestResult.Rejected;
			default:
				return RequestResult.Success;
			}
		}
		catch (ClientException)
		{
			return RequestResult.CommunicationError;
		}
	}

	public override CloseResult Check()
	{
		try
		{
			switch (SendAndWait(Command.CloseAssistance))
			{
			case -1:
				return CloseResult.Failed;
			case 0:
				return CloseResult.Rejected;
			default:
				return CloseResult.Success;
			}
		}
		catch (ClientException)
		{
			return CloseResult.CommunicationError;
		}
	}

	private int SendAndWait(Command command)
	{
		// Ordinary queries carry no arguments and wait 5 seconds (5000 ms).
		return SendAndWait(command, null, 5000);
	}

	/// <summary>
	/// Sends the command and blocks for the matching reply. The AutoResetEvent admits one waiter
	/// per Set, so overlapping calls on different threads can take each other's replies. A send
	/// failure or a timeout throws ClientException, which every public query maps to
	/// CommunicationError.
	/// </summary>
	private int SendAndWait(Command command, List<string> arguments, int timeout)
	{
		if (!listener.SendCommand(command, arguments))
		{
			throw new ClientException();
		}
		if (!replyEvent.WaitOne(timeout))
		{
			throw new ClientException();
		}
		return replyValue;
	}

	/// <summary>
	/// Runs on the listener's reply callback and hands a value to the thread blocked in
	/// SendAndWait. Commands not listed in the switch leave replyValue and the event untouched, so
	/// a waiting caller simply times out.
	/// </summary>
	private void OnReply(object sender, Command command, nint value)
	{
		int num = value.ToInt32();
		// The anonymous password reply is masked so the password never reaches the log; every
		// other reply value is logged in full.
		string shownValue = (command == Command.GetAnonymousPasswordReply) ? "***" : num.ToString();
		Log.Logger.Information(ResourceStringLoader.GetString(1742148707) + command.ToString() + ResourceStringLoader.GetString(1742146275) + shownValue);
		switch (command)
		{
		case Command.IsRuntimeConnectedReply:
			// Normalised to 0 or 1, so any value other than 1 reads as not connected.
			replyValue = ((value.ToInt32() == 1) ? 1 : 0);
			replyEvent.Set();
			break;
		case Command.IsControlCenterConnectedReply:
		case Command.GetAnonymousIDReply:
		case Command.GetAnonymousPasswordReply:
		case Command.CanRequestAssistanceReply:
		case Command.RequestAssistanceReply:
		case Command.CloseAssistanceReply:
		case Command.RequestAssistanceStatusReply:
			replyValue = value.ToInt32();
			replyEvent.Set();
			break;
		case Command.ExportConnectionLogReply:
			// The reply is inverted: 1 from the runtime becomes 0 here, and anything else becomes
			// 1. That lets ExportConnectionLog treat zero as success.
			replyValue = ((value.ToInt32() != 1) ? 1 : 0);
			replyEvent.Set();
			break;
		}
	}

	/// <summary>
	/// Only records disposal; the reply event is not released here.
	/// </summary>
	protected void DisposeCore(bool disposing)
	{
		if (!disposed)
		{
			disposed = true;
		}
	}

	public override void Dispose()
	{
		DisposeCore(true);
	}
}
