/*
 * Holds a local and a remote IP address together, built from strings or from existing IPAddress
 * objects; GetFirstAddress returns the local one and GetSecondAddress the remote one.
 */
using System.Net;

internal sealed class IpAddressPair
{
    private readonly IPAddress _localEndPointAddress;
    private readonly IPAddress _remoteEndPointAddress;

    /// <summary>
    /// IPAddress.Parse throws on a null or malformed string, so no pair is built from bad input.
    /// </summary>
    public IpAddressPair(string localEndPointAddressAsString, string remoteEndPointAddressAsString)
    {
        _localEndPointAddress = IPAddress.Parse(localEndPointAddressAsString);
        _remoteEndPointAddress = IPAddress.Parse(remoteEndPointAddressAsString);
    }

    public IpAddressPair(IPAddress localEndPointAddress, IPAddress remoteEndPointAddress)
    {
        _localEndPointAddress = localEndPointAddress;
        _remoteEndPointAddress = remoteEndPointAddress;
    }

    public IPAddress GetFirstAddress()
    {
        return _localEndPointAddress;
    }

    public IPAddress GetSecondAddress()
    {
        return _remoteEndPointAddress;
    }
}
