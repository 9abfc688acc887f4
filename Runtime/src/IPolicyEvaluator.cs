/// <summary>
/// Starts and restarts Windows services by name (ServiceRestarter, through the service manager).
/// </summary>
public interface IPolicyEvaluator
{
    void StartService(string name);

    void RestartService(string name);
}
