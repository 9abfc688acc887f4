namespace Properties
{
    /// <summary>
    /// The 004 part's own resources: the file name of the helper that <c>ElevationService</c>
    /// runs elevated from the application folder.
    /// </summary>
    internal static class Resources
    {
        internal static string FileAppName => "RemoteAssistanceService.exe";
    }
}
