/*
 * Application exception that carries an SslResultCode with its message, read back through
 * GetContext; the two-part constructor joins both message texts with a separator string.
 */
using System;

internal sealed class ContextException : ApplicationException
{
    private SslResultCode cerrError;
    public ContextException(string message, string msg2, SslResultCode certError) : base(message + ResourceStringDecoder.DecodeString(923207648) + msg2)
    {
        setCertError(certError);
    }

    public ContextException(string message, SslResultCode certError) : base(message)
    {
        setCertError(certError);
    }
    public SslResultCode GetContext()
    {
        return cerrError;
    }
    private void setCertError(SslResultCode certError)
    {
        cerrError = certError;
    }
}
