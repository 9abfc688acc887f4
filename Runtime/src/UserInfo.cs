/// <summary>
/// A local user as 003 <c>LinuxNetwork.UserProvider</c> gives it: a number, a label, the user
/// name, and a flag that <c>GetUsers</c> sets on the users it lists.
/// </summary>
internal sealed class UserInfo
{
    public int cew;
    public string cex;
    public string cey;
    public bool cez;
}
