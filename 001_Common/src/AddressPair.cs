/*
 * Holds a fixed pair of local and remote IP addresses, built from parsed strings or existing
 * IPAddress objects.
 */
using System.Net;

internal sealed class AddressPair
{
    private readonly IPAddress _localAddress;
    private readonly IPAddress _remoteAddress;

    public AddressPair(string localAddress, string remoteAddress)
    {
        // IPAddress.Parse throws FormatException on malformed text, so a bad string stops
        // construction.
        _localAddress = IPAddress.Parse(localAddress);
        _remoteAddress = IPAddress.Parse(remoteAddress);
    }

    public AddressPair(IPAddress localAddress, IPAddress remoteAddress)
    {
        _localAddress = localAddress;
        _remoteAddress = remoteAddress;
    }

    public IPAddress GetLocalAddress()
    {
        return _localAddress;
    }

    public IPAddress GetRemoteAddress()
    {
        return _remoteAddress;
    }
}
