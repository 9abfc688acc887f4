/// <summary>
/// A store of files and folders; PathMover moves them within the paths its platform manages.
/// </summary>
public abstract class BlobStore
{
}

/// <summary>
/// The account whose platform decides which paths a store may touch. The library's caller hands
/// it in.
/// </summary>
public interface IAccountService
{
    IPlatformServices GetPlatform();
}

public interface IPlatformServices
{
    /// <summary>True when the path lies where the store may work.</summary>
    bool IsManagedPath(string path);

    /// <summary>True when the path is held open, i.e. in use.</summary>
    bool IsAvailable(string path);
}

/// <summary>
/// The result of a store operation: a SuccessResult, or a LogLevelOption with its FailureCode.
/// </summary>
public abstract class BlobHandle
{
}

public sealed class SuccessResult : BlobHandle
{
}

public sealed class LogLevelOption : BlobHandle
{
    private readonly FailureCode code;

    public LogLevelOption(FailureCode code)
    {
        this.code = code;
    }

    public FailureCode GetCode()
    {
        return code;
    }
}

public enum FailureCode
{
    Unknown,
    InvalidPath,
    InUse,
    AccessDenied,
    NotFound
}
