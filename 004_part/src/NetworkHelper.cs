/*
 * Small helpers for dotted IPv4 strings and sockets: validating an address, packing it into a
 * uint, cutting a string at a separator, and closing a socket while ignoring errors.
 */
using System;
using System.Net.Sockets;

internal static class NetworkHelper
{
    public static bool IsValidIPv4(string address)
    {
        if (address == ResourceStrings.GetString(-64294866))
            return false;
        if (string.IsNullOrEmpty(address))
            return false;
        var parts = address.Split('.');
        if (parts.Length != 4)
            return false;
        for (int i = 0; i < 4; i++)
        {
            var part = parts[i];
            if (part.Length == 0)
                return false;
            // int.TryParse uses the default number styles, so parts such as " 7" or "+7" also
            // pass.
            if (!int.TryParse(part, out int value))
                return false;
            if (value < 0 || value > 255)
                return false;
        }
        return true;
    }

    public static void CloseSocket(ref Socket socket)
    {
        try
        {
            if (socket != null)
            {
                try
                {
                    if (socket.Connected)
                        socket.Shutdown(SocketShutdown.Both);
                }
                catch
                {
                }
                socket.Close();
            }
        }
        catch
        {
        }
        // The caller's reference is cleared even if Shutdown or Close throws, because both
        // failures are swallowed.
        socket = null;
    }

    public static string TruncateAtSeparator(string value)
    {
        // Returns value up to, but not including, the first occurrence of the ResourceStrings
        // separator, or value unchanged if the separator is absent.
        if (value.IndexOf(ResourceStrings.GetString(-64293231)) == -1)
            return value;
        return value.Substring(0, value.IndexOf(ResourceStrings.GetString(-64293231)));
    }

    public static uint ToUInt32Address(string address)
    {
        uint result = 0u;
        if (IsValidIPv4(address))
        {
            var parts = address.Split('.');
            if (parts.Length == 4)
            {
                for (int i = 0; i < 3; i++)
                {
                    result += uint.Parse(parts[i]);
                    result <<= 8;
                }
                result += uint.Parse(parts[3]);
            }
        }
        return result;
    }
}
