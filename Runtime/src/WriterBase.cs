/// <summary>
/// The base of the file writers (LogFileWriter).
/// </summary>
public abstract class WriterBase
{
}
