/// <summary>
/// The Linux distribution families that 003 <c>LinuxNetwork.DetectDistribution</c> tells apart
/// (1 to 4, in the order of its checks).
/// </summary>
internal static class Platform2
{
    public enum DistroFamily
    {
        Unrecognised
    }
}
