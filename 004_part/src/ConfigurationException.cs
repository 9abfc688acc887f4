/*
 * Exception carrying a ConnectionState2 cause alongside its message; the three-argument
 * constructor joins message and detail with a resource separator string and then forwards to the
 * two-argument one.
 */
using System;

internal sealed class ConfigurationException : ApplicationException
{
  private ConnectionState2 cause;

  public ConfigurationException(string message, string detail, ConnectionState2 cause)
    : this(message + ResourceStrings.GetString(-64294104) + detail, cause)
  {
  }

  public ConfigurationException(string message, ConnectionState2 cause)
    : base(message)
  {
    this.SetCause(cause);
  }

  public ConnectionState2 GetCause() => this.cause;

  private void SetCause(ConnectionState2 cause) => this.cause = cause;
}
