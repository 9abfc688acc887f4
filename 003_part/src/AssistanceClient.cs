/*
 * Drives a remote-assistance component through ComApi on Linux and turns its asynchronous messages
 * into blocking calls that return a status. ReceiveComApiMessage is registered as the ComApi
 * callback. It copies each message's payload into a field and then signals the AutoResetEvent for
 * that message type. Each public query calls ResetResponseResults, then makes a ComApi call and
 * waits on the matching event for up to 5 seconds (60 for a log export), reading the field only
 * after the wait succeeds. AssertHasValidResponse and AssertResponse throw ClientException on
 * timeout, and every caller that uses them maps that exception to its own Timeout result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Threading;
using Serilog;

/// <summary>
/// Marked for Linux so the .NET platform analyzer flags calls from other platforms; the root check
/// also relies on a Unix user id. Start, Stop, Restart, Reload, Refresh and ShowStatus do nothing
/// here.
/// </summary>
[SupportedOSPlatform("linux")]
internal sealed class AssistanceClient : ClientBase, IDisposable
{
    /// <summary>
    /// Set by ReleaseResources so that a second Dispose does not dispose ComApi again.
    /// </summary>
    private bool _disposed;
    private readonly ComApi _comApi;
    /// <summary>
    /// Signalled by all three reply kinds that write _responseCode (open, close and export), so a
    /// wait on it accepts whichever of them arrives first after a reset.
    /// </summary>
    readonly AutoResetEvent _responseReceived = new AutoResetEvent(false);
    readonly AutoResetEvent _serverConnectionReceived = new AutoResetEvent(false);
    readonly AutoResetEvent _statusChangedReceived = new AutoResetEvent(false);
    readonly AutoResetEvent _supervisorListChangedReceived = new AutoResetEvent(false);
    readonly AutoResetEvent _canRequestAssistanceNotify = new AutoResetEvent(false);
    readonly AutoResetEvent _requestAssistanceIntialValue = new AutoResetEvent(false);
    readonly AutoResetEvent _requireInfoForAssistanceRequestNotify = new AutoResetEvent(false);
    
    private RemoteControlResult _remoteControlResult;
    private int _responseCode;
    /// <summary>
    /// Zero means not connected, and GetAnonymousId reports that as NotStarted.
    /// </summary>
    private int _anonymousId;
    private int _userCount;
    private int _serverExistingConnections;
    /// <summary>
    /// Booleans from the callback are stored as 1 or 0 so they can be returned through int out
    /// parameters.
    /// </summary>
    private int _canRequestAssistanceValue;
    /// <summary>
    /// 1 when RequireInteractiveAllowAssistance is false, 0 when it is true.
    /// </summary>
    private int _requestAssistanceNotifyValue;
    private bool _requireInfoForAssistanceRequestNotifyValue;

    public AssistanceClient(ComApi comApi)
    {
        _comApi = comApi;
        // The handler is assigned before __n93770b82a741c2f707ee500e is called, so any message
        // raised from that call already has a receiver.
        _comApi.TVMessage = ReceiveComApiMessage;
        comApi.__n93770b82a741c2f707ee500e();
    }
    public override void Start()
    {
    }
    public override void Connect()
    {
        _comApi.__nc9d9f8811dd63989abb31a1b();
    }
    public override void Disconnect()
    {
        _comApi.__ndc54ebce2db33c7d61b1019c();
    }
    public override void Stop()
    {
    }
    public override ExitCode GetExitCode(out int responseCode)
    {
        // Resetting first means a signal left over from an earlier call cannot satisfy the wait
        // below.
        ResetResponseResults();
        responseCode = 0;
        _comApi.__n59b2df36233783a5175fc9ba();
        if (!_serverConnectionReceived.WaitOne(5000))
            return ExitCode.Timeout;
        // Success maps to 1 and any other RemoteControlResult to 0; on timeout responseCode keeps
        // its default of 0.
        responseCode = _remoteControlResult == RemoteControlResult.Success ? 1 : 0;
        return ExitCode.Ok;
    }
    public override ControlCenterStatus GetControlCenterStatus(out int responseCode)
    {
        ResetResponseResults();
        responseCode = 0;
        _comApi.__n59b2df36233783a5175fc9ba();
        if (!_supervisorListChangedReceived.WaitOne(5000))
            return ControlCenterStatus.Timeout;
        // responseCode carries the number of supervisors in the last SupervisorsList payload, so a
        // list of 3 gives 3.
        responseCode = _userCount;
        return ControlCenterStatus.Ok;
    }
    public override void Restart()
    { }
    public override void Reload()
    { }
    public override void Refresh()
    { }
    public override void ShowStatus()
    { }
    public override ExportResult Export(string[] exportCmdArgs)
    {
        ResetResponseResults();
        string startDate = string.Empty, endDate = string.Empty, outputPath = string.Empty;

        // One argument is an output path, two are the start and end dates, and three are both; any
        // other count leaves all three empty and passes them on as empty strings.
        if (exportCmdArgs.Length == 1)
            outputPath = exportCmdArgs[0];
        else if (exportCmdArgs.Length == 2)
        {
            startDate = exportCmdArgs[0];
            endDate = exportCmdArgs[1];
        }
        else if (exportCmdArgs.Length == 3)
        {
            startDate = exportCmdArgs[0];
            endDate = exportCmdArgs[1];
            outputPath = exportCmdArgs[2];
        }

        try
        {
            var responseCode = ExportConnectionLogs(startDate, endDate, outputPath);
            // ExportConnectionLogs returns 0 for success, 1 when the output file could not be
            // prepared, or otherwise the code mapped by the callback; a ClientException means the
            // 60-second wait ran out.
            return responseCode == 0 ? ExportResult.Success : ExportResult.Failed;
        }
        catch (ClientException)
        {
            return ExportResult.Timeout;
        }
    }
    
    public override DisplayKind GetDisplayKind(string password)
    {
        ResetResponseResults();
        // Both the root check and the complexity check run before SecretStore is touched, so a
        // non-root or weak-password call stores nothing.
        if (!IsRunningAsRoot())
            return DisplayKind.ClientNotReady;
        if (!PasswordPolicy.MeetsComplexityRules(password))
            return DisplayKind.WeakPassword;
        var secretStore = new SecretStore();
        secretStore.SetPassword(password);
        return DisplayKind.Success;
    }

    public override CertificateInfo GetCertificateInfo()
    {
        ResetResponseResults();
        if (!IsRunningAsRoot())
            return CertificateInfo.ClientNotReady;
        var secretStore = new SecretStore();
        // Makes the same SecretStore call as GetDisplayKind, but with an empty string and no
        // complexity check.
        secretStore.SetPassword(string.Empty);
        return CertificateInfo.Success;
    }

    private bool IsRunningAsRoot()
    {
        // User id 0 is root on Unix; GetUid comes from NativeMethods.
        return NativeMethods.GetUid() == 0u;
    }

    public override AnonymousIdResult GetAnonymousId(out string responseString)
    {
        ResetResponseResults();
        responseString = string.Empty;
        try
        {
            _comApi.__n59b2df36233783a5175fc9ba();
            // AssertHasValidResponse consumes the ServerConnection signal and throws
            // ClientException if it never came, which the catch below reports as Timeout.
            if (!AssertHasValidResponse())
                return AnonymousIdResult.LocalClientIsNotReady;
            if (!_statusChangedReceived.WaitOne(5000))
                return AnonymousIdResult.Timeout;
            if (_anonymousId == 0)
                return AnonymousIdResult.NotStarted;
            // For an _anonymousId of 123456 and 2 existing connections the string is "123456.2".
            responseString = _anonymousId.ToString() + "." + _serverExistingConnections;
            return AnonymousIdResult.Success;
        }
        catch (ClientException)
        {
            return AnonymousIdResult.Timeout;
        }
    }

    public override AssistanceEligibility GetAssistanceEligibility(out int onlineState)
    {
        ResetResponseResults();
        onlineState = 0;
        try
        {
            _comApi.__n59b2df36233783a5175fc9ba();
            if (!AssertHasValidResponse())
                return AssistanceEligibility.LocalClientIsNotReady;
            if (!_canRequestAssistanceNotify.WaitOne(5000))
                return AssistanceEligibility.Timeout;
            // 1 when the device can request assistance, 0 otherwise.
            onlineState = _canRequestAssistanceValue;
            return AssistanceEligibility.Success;
        }
        catch (ClientException)
        {
            return AssistanceEligibility.Timeout;
        }
    }

    public override AssistanceStatus GetAssistanceStatus(out int isAllowingSupport)
    {
        ResetResponseResults();
        isAllowingSupport = 0;
        try
        {
            _comApi.__n59b2df36233783a5175fc9ba();
            if (!AssertHasValidResponse())
                return AssistanceStatus.LocalClientIsNotReady;
            if (!_requestAssistanceIntialValue.WaitOne(5000))
                return AssistanceStatus.Timeout;
            isAllowingSupport = _requestAssistanceNotifyValue;
            return AssistanceStatus.Success;
        }
        catch (ClientException)
        {
            return AssistanceStatus.Timeout;
        }
    }

    public override RequestResult SendRequest(string[] openSupportCmdArgs)
    {
        ResetResponseResults();
        try
        {
            _comApi.__n59b2df36233783a5175fc9ba();
            if (!AssertHasValidResponse())
                return RequestResult.LocalClientIsNotReady;
            if (!_requireInfoForAssistanceRequestNotify.WaitOne(5000))
                return RequestResult.Timeout;
            string requesterName = null, requesterEmail = null, sessionCode = null;
            // When the device demands requester info, exactly three arguments are needed; with any
            // other count the request is never sent.
            if (_requireInfoForAssistanceRequestNotifyValue && openSupportCmdArgs.Length != 3)
                return RequestResult.RequestAssistanceNotInteractive;
            // Without exactly three arguments, all three values stay null and are passed on as
            // null.
            if (openSupportCmdArgs.Length == 3)
            {
                requesterName = openSupportCmdArgs[0].Trim();
                requesterEmail = openSupportCmdArgs[1].Trim();
                sessionCode = openSupportCmdArgs[2].Trim();
            }
            _comApi.__nbc2fdca1fd56f5c7e74872ee(false, requesterName, requesterEmail , sessionCode);
            // The callback sets 1 when the reply reported Success and 0 for any other result.
            var responseCode = AssertResponse(5000);
            if (responseCode == -1)
                return RequestResult.LocalClientIsNotReady;
            if (responseCode == 0)
                return RequestResult.RequestAssistanceNotInteractive; 
            return RequestResult.Success;
        }
        catch (ClientException)
        {
            return RequestResult.Timeout;
        }
    }

    public override CloseResult Check()
    {
        ResetResponseResults();
        int responseCode;
        try
        {
            _comApi.__n59b2df36233783a5175fc9ba();
            if (!AssertHasValidResponse())
                return CloseResult.LocalClientIsNotReady;
            // After the same server-connection check as SendRequest, __nec0d4d9ecfa508a0a870b558
            // is called and its reply is read from _responseCode.
            _comApi.__nec0d4d9ecfa508a0a870b558(false);
            responseCode = AssertResponse(5000);
            if (responseCode == -1)
                return CloseResult.LocalClientIsNotReady;
            if (responseCode == 0)
                return CloseResult.RequestAssistanceNotInteractive;
            return CloseResult.Success;
        }
        catch (ClientException)
        {
            return CloseResult.Timeout;
        }
    }

    /// <summary>
    /// Each case writes its field before calling Set, so a thread woken by the event reads the new
    /// value. DeviceCloseRequestAssistanceReply and any unlisted type are only logged.
    /// </summary>
    private void ReceiveComApiMessage(ComApiMessageType messageType, object messagePayload)
    {               
        // Error messages are dropped before logging, and no event is signalled for them.
        if (messageType == ComApiMessageType.Error)
            return;
        
        Log.Logger.Information("ReceiveComApiMessage:"+ messageType.ToString());
        
        switch (messageType)
        {
            case ComApiMessageType.ServerConnection:
                // Read by both GetExitCode and AssertHasValidResponse, which compare it with
                // RemoteControlResult.Success.
                _remoteControlResult = (RemoteControlResult) messagePayload;
                _serverConnectionReceived.Set();
                break;
            case ComApiMessageType.AnonymousChanged:
                var statusChangedEventArgs = (StatusChangedEventArgs) messagePayload;
                // When the status is not Connected, both values become 0 and the parameters are
                // not parsed.
                _anonymousId = statusChangedEventArgs.Connected ? int.Parse(statusChangedEventArgs.inParameter1) : 0;
                _serverExistingConnections = statusChangedEventArgs.Connected ? int.Parse(statusChangedEventArgs.inParameter2) : 0;
                _statusChangedReceived.Set();
                break;
            case ComApiMessageType.SupervisorsList:
                // Only the count of the list is kept.
                _userCount = ((List<Supervisor>)messagePayload).Count;
                _supervisorListChangedReceived.Set();
                break;
            case ComApiMessageType.DeviceCanRequestAssistanceNotify:
                var deviceCanRequestAssistanceNotify = (DeviceCanRequestAssistanceNotify) messagePayload;
                _canRequestAssistanceValue = deviceCanRequestAssistanceNotify.CanRequestAssistance ? 1 : 0;
                _canRequestAssistanceNotify.Set();
                break;
            case ComApiMessageType.RequestAssistanceIntialValue:
                var requestAssistanceIntialValue = (RequestAssistanceIntialValue) messagePayload;
                _requestAssistanceNotifyValue = requestAssistanceIntialValue.RequireInteractiveAllowAssistance ? 0 : 1;
                _requestAssistanceIntialValue.Set();
                break;
            case ComApiMessageType.DeviceRequireInfoForAssistanceRequestNotify:
                var requireInfoForAssistanceRequestNotify =
                    (DeviceRequireInfoForAssistanceRequestNotify) messagePayload;
                _requireInfoForAssistanceRequestNotifyValue = requireInfoForAssistanceRequestNotify.RequireInfo;
                _requireInfoForAssistanceRequestNotify.Set();
                break;
            case ComApiMessageType.DeviceOpenRequestAssistanceNoInteractiveReply:
                var deviceOpenRequestAssistanceNoInteractiveReply =
                    (DeviceOpenRequestAssistanceNoInteractiveReply) messagePayload;
                _responseCode = deviceOpenRequestAssistanceNoInteractiveReply.Result == RequestAssistanceNoInteractiveResult.Success
                    ? 1
                    : 0;
                _responseReceived.Set();
                break;
            case ComApiMessageType.DeviceCloseRequestAssistanceNoInteractiveReply:
                var deviceCloseRequestAssistanceNoInteractiveReply =
                    (ConnectionHolder) messagePayload;
                _responseCode = deviceCloseRequestAssistanceNoInteractiveReply.Result ==
                                CloseAssistanceNoInteractiveResult.Success
                    ? 1
                    : 0;
                _responseReceived.Set();
                break;
            case ComApiMessageType.ConnectionLogsNoInteractiveExportCompleted:
                // An export payload of 1 becomes 0, which Export reports as Success; any other
                // payload becomes 1, which Export reports as Failed.
                _responseCode = (int) messagePayload != 1 ? 1 : 0;
                _responseReceived.Set();
                break;
            case ComApiMessageType.DeviceCloseRequestAssistanceReply:
                break;
        }
    }

    /// <summary>
    /// WaitOne on an AutoResetEvent clears it, so a second call within the same request would wait
    /// for a fresh ServerConnection message.
    /// </summary>
    private bool AssertHasValidResponse()
    {
        if (!_serverConnectionReceived.WaitOne(5000))
            throw new ClientException();
        return _remoteControlResult == RemoteControlResult.Success;
    }

    private int ExportConnectionLogs(string startDate, string endDate, string outputPath)
    {
        // The end date is parsed first because ParseStartOfDay takes it as an argument.
        var validUntil = DateAndPathHelper.ParseEndOfDay(endDate);
        var validFrom = DateAndPathHelper.ParseStartOfDay(startDate, validUntil);
        string outputFile;
        // Any exception while creating the directory or preparing the file returns 1 without
        // calling ComApi.
        try
        {
            outputPath = DateAndPathHelper.EnsureDirectory(outputPath);
            outputFile = DateAndPathHelper.PrepareOutputFile(outputPath);
        }
        catch
        {
            return 1;
        }
        _comApi.__n2cd43990c48bf8101542b061(outputFile, validFrom, validUntil, false);
        // Exports get 60 seconds instead of the 5 used elsewhere.
        return AssertResponse(60000);
    }

    private int AssertResponse(int timeout)
    {
        if (!_responseReceived.WaitOne(timeout))
            throw new ClientException();
      
        return _responseCode;
    }

    /// <summary>
    /// Signals that arrived before this point are discarded, so each request waits only for
    /// messages raised after it.
    /// </summary>
    private void ResetResponseResults()
    {
        _responseReceived.Reset();
        _serverConnectionReceived.Reset();
        _statusChangedReceived.Reset();
        _supervisorListChangedReceived.Reset();
        _canRequestAssistanceNotify.Reset();
        _requireInfoForAssistanceRequestNotify.Reset();
        _requestAssistanceIntialValue.Reset();
    }

    /// <summary>
    /// Only the disposing path disposes ComApi, and _disposed turns repeat calls into no-ops.
    /// </summary>
    protected void ReleaseResources(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _comApi.Dispose();
            }

            _disposed = true;
        }
    }

    public override void Dispose()
    {
        ReleaseResources(true);
    }
}
