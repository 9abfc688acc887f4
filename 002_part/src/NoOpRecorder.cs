/// <summary>
/// Implements IRemoteControl with Connect and Disconnect methods that ignore the name and do
/// nothing.
/// </summary>
public sealed class NoOpRecorder : IRemoteControl
{
    public void Connect(string name)
    {
    }

    public void Disconnect(string name)
    {
    }
}
