using System;
using System.IO;

/// <summary>
/// Moves or renames files and folders on the local disk after checking
/// that both paths are allowed and the source is not in use.
/// </summary>
public sealed class PathMover : BlobStore
{
    private IAccountService _accountService;

    /// <summary>
    /// Initializes a new instance of <see cref="PathMover"/>.
    /// </summary>
    public PathMover(IAccountService accountService)
    {
        _accountService = accountService;
    }

    /// <summary>
    /// Attempts to move/rename a file or a folder.
    /// </summary>
    /// <param name="sourcePath">The absolute path of the source target (file or folder).</param>
    /// <param name="targetPath">The new destination absolute path.</param>
    /// <param name="isDirectory">True if target is a folder, False if target is a file.</param>
    /// <returns>Operation execution result.</returns>
    public BlobHandle Move(string sourcePath, string targetPath, bool isDirectory)
    {
        BlobHandle result;
        try
        {
            IPlatformServices platform = _accountService.GetPlatform();
            // Both paths must pass IsManagedPath before the disk is touched.
            if (!platform.IsManagedPath(sourcePath) || !platform.IsManagedPath(targetPath))
            {
                result = new LogLevelOption(FailureCode.InvalidPath);
            }
            else if (platform.IsAvailable(sourcePath))
            {
                // A true IsAvailable result on the source is reported as InUse, and nothing is
                // moved.
                result = new LogLevelOption(FailureCode.InUse);
            }
            else
            {
                result = isDirectory
                    ? MoveDirectory(sourcePath, targetPath)
                    : MoveFile(sourcePath, targetPath);
            }
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException ||
                                   ex is IOException && (ex.HResult == unchecked((int)0x80070005) || ex.HResult == 13))
        {
            // UnauthorizedAccessException, and IOException with either listed HResult, become
            // AccessDenied.
            result = new LogLevelOption(FailureCode.AccessDenied);
        }
        catch
        {
            // Every other exception, including one from GetPlatform, becomes Unknown, so Move
            // never throws.
            result = new LogLevelOption(FailureCode.Unknown);
        }

        return result;
    }

    private BlobHandle MoveDirectory(string beforePath, string afterPath)
    {
        // Only the source is checked. An existing target makes Directory.Move throw an
        // IOException, which usually ends as Unknown.
        if (Directory.Exists(beforePath) == false)
        {
            return new LogLevelOption(FailureCode.NotFound);
        }

        Directory.Move(beforePath, afterPath);
        return new SuccessResult();
    }

    private BlobHandle MoveFile(string beforePath, string afterPath)
    {
        // As with folders, an existing target makes File.Move throw rather than overwrite.
        if (File.Exists(beforePath) == false)
        {
            return new LogLevelOption(FailureCode.NotFound);
        }

        File.Move(beforePath, afterPath);
        return new SuccessResult();
    }
}
