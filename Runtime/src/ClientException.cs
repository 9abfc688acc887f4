using System;

/// <summary>
/// A request to the runtime that got no answer in time, or could not be sent.
/// </summary>
internal sealed class ClientException : Exception
{
}
