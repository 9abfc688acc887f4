/*
 * Starts or restarts Windows services through ServiceController and logs before and after each
 * operation. Each helper reads the current status, waits out any pending transition, issues Start,
 * Continue or Stop as needed, and then waits up to the fixed timeout for Running or Stopped.
 * WaitForStatus throws System.ServiceProcess.TimeoutException when the state is not reached, and
 * that exception propagates to the caller.
 */
using System;
using System.ServiceProcess;

using Microsoft.Extensions.Logging;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class ServiceRestarter : IPolicyEvaluator
{
    private Microsoft.Extensions.Logging.ILogger<ServiceRestarter> _logger;
    #region Limitter
    private readonly TimeSpan _timeout;
    public ServiceRestarter(Microsoft.Extensions.Logging.ILogger<ServiceRestarter> logger)
    {
        _logger = logger;
        // Applies to each WaitForStatus call on its own, so one helper can wait twice;
        // StopPending, for example, waits up to 20 s for Stopped and then up to 20 s for Running.
        _timeout = TimeSpan.FromSeconds(20);
    }
    #endregion

    public void StartService(string name)
    {
        // The service name is passed as a structured logging argument.
        _logger.LogInformation(StringTable.Lookup(998831410), name);
        StartAndWait( name );
        _logger.LogInformation(StringTable.Lookup(998831376), name);
    }
    public void RestartService(string name)
    {
        _logger.LogInformation(StringTable.Lookup(998831462), name );
        // The stop must finish before the start; each helper builds its own controller, so
        // StartAndWait reads a fresh status.
        StopAndWait(name );
        StartAndWait(name);
        _logger.LogInformation(StringTable.Lookup(998831546), name );
    }

    void StartAndWait(string name)
    {
        // Get service controller
        using var sc = new ServiceController(name);
        // Process to status
        switch (sc.Status)
        {
            // Already running or heading there, so no command is sent, but the final wait for
            // Running still applies.
            case ServiceControllerStatus.StartPending:
            case ServiceControllerStatus.Running:
            case ServiceControllerStatus.ContinuePending:
                _logger.LogDebug(StringTable.Lookup(998831502), name );
                break;
            case ServiceControllerStatus.StopPending:
                {
                    _logger.LogDebug(StringTable.Lookup(998831590), name );
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, _timeout);
                    // Reuses the Stopped branch once the wait succeeds; if the wait times out, the
                    // exception skips Start.
                    goto case ServiceControllerStatus.Stopped;
                }
            case ServiceControllerStatus.Stopped:
                _logger.LogDebug(StringTable.Lookup(998831165), name );
                sc.Start();
                _logger.LogDebug(StringTable.Lookup(998831133), name);
                break;
            case ServiceControllerStatus.PausePending:
                {
                    _logger.LogDebug(StringTable.Lookup(998831224), name );
                    sc.WaitForStatus(ServiceControllerStatus.Paused, _timeout);
                    goto case ServiceControllerStatus.Paused;
                }
            // A paused service is resumed with Continue instead of Start.
            case ServiceControllerStatus.Paused:
                _logger.LogDebug(StringTable.Lookup(998831190), name );
                sc.Continue();
                _logger.LogDebug(StringTable.Lookup(998831280), name);
                break;
            // A status not listed above is only logged, and the final wait below can still throw
            // on timeout.
            default:
                _logger.LogError(StringTable.Lookup(998831251), sc.Status, name );
                break;
        }
        // Status to status
        sc.WaitForStatus(ServiceControllerStatus.Running, _timeout);
    }
    void StopAndWait(string name)
    {
        // Get service controller
        using var sc = new ServiceController(name);
        // Process to status
        switch (sc.Status)
        {
            // Already stopped or stopping, so no command is sent before the final wait.
            case ServiceControllerStatus.Stopped:
            case ServiceControllerStatus.StopPending:
                _logger.LogDebug(StringTable.Lookup(998831322), name );
                break;
            case ServiceControllerStatus.StartPending:
                _logger.LogDebug(StringTable.Lookup(998830898), name );
                sc.WaitForStatus(ServiceControllerStatus.Running, _timeout);
                // A starting service is first allowed to reach Running, then stopped through the
                // Running branch.
                goto case ServiceControllerStatus.Running;
            case ServiceControllerStatus.ContinuePending:
                {
                    _logger.LogDebug(StringTable.Lookup(998830856), name );
                    sc.WaitForStatus(ServiceControllerStatus.Running, _timeout);
                    goto case ServiceControllerStatus.Running;
                }
            case ServiceControllerStatus.Running:
                _logger.LogDebug(StringTable.Lookup(998830939), name );
                sc.Stop();
                break;
            case ServiceControllerStatus.PausePending:
                {
                    _logger.LogDebug(StringTable.Lookup(998831224), name );
                    sc.WaitForStatus(ServiceControllerStatus.Paused, _timeout);
                    goto case ServiceControllerStatus.Paused;
                }
            // A paused service is stopped directly without being resumed first.
            case ServiceControllerStatus.Paused:
                _logger.LogDebug(StringTable.Lookup(998830917), name );
                sc.Stop();
                break;
            default:
                _logger.LogError(StringTable.Lookup(998831251), sc.Status, name );
                break;
        }
        // Status to status
        sc.WaitForStatus(ServiceControllerStatus.Stopped, _timeout);
    }
}
