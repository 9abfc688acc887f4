/*
 * Static helpers for IPv4 text and sockets: checking dotted-quad strings, packing them into a
 * 32-bit integer, cutting text at a resource-loaded separator, and closing a socket while
 * swallowing errors.
 */
using System.Net.Sockets;

internal static class IpAddressHelpers
{
    public static bool IsValidIPv4Address(string address)
    {
        if (address == ResourceStringLoader.GetString(1742157160))
        {
            return false;
        }

        if (string.IsNullOrEmpty(address))
        {
            return false;
        }

        // A valid address needs exactly four dot-separated parts, each an integer from 0 to 255,
        // parsed with int.TryParse's default style, which allows a leading sign and surrounding
        // white space.
        string[] addressParts = address.Split('.');
        if (addressParts.Length == 4)
        {
            for (int i = 0; i < 4; i++)
            {
                string byteName = addressParts[i];
                if (byteName.Length == 0)
                {
                    return false;
                }

                int byteNumber;
                if (!int.TryParse(byteName, out byteNumber))
                {
                    return false;
                }
                else if (byteNumber < 0 || byteNumber > 255)
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    public static void CloseSocket(ref Socket sender)
    {
        try
        {
            if (sender != null)
            {
                // Shutdown errors are ignored so that Close still runs, and the caller's reference
                // is set to null whatever happens.
                try
                {
                    if (sender.Connected)
                    {
                        sender.Shutdown(SocketShutdown.Both);
                    }
                }
                catch
                {
                }
                sender.Close();
            }
        }
        catch
        {
        }
        sender = null;
    }

    public static string StripPort(string text)
    {
        // Returns the text before the first occurrence of the separator, or the whole text when it
        // is absent.
        if (text.IndexOf(ResourceStringLoader.GetString(1742153743)) != -1)
        {
            string commandFileName = text.Substring(0, text.IndexOf(ResourceStringLoader.GetString(1742153743)));
            return commandFileName;
        }

        return text;
    }

    public static uint IPv4ToUInt32(string address)
    {
        uint result = 0;
        if (IsValidIPv4Address(address))
        {
            string[] addressParts = address.Split('.');
            if (addressParts.Length == 4)
            {
                for (int i = 0; i < 3; i++)
                {
                    result += uint.Parse(addressParts[i]);
                    result <<= 8;
                }

                result += uint.Parse(addressParts[3]);
            }
        }
        return result;
    }
}
