/// <summary>
/// Connects and disconnects a remote control by name (NoOpRecorder does neither).
/// </summary>
public interface IRemoteControl
{
    void Connect(string name);

    void Disconnect(string name);
}
