/*
 * Turns the event-driven TcpServerConnection into awaitable requests. ReceiveAsync subscribes to
 * the message and disposal events and completes a task with the first Envelope the predicate
 * accepts. It fails the task with SocketClosedException on disposal or when the connection is not
 * ready, and cancels it when the token fires. SendAsync starts that wait before sending, so a
 * reply that arrives during the send is still caught.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal static class AsyncExtensions
{
    public static Task<Envelope> SendAsync(this TcpServerConnection connection, byte[] requestHeader, byte[] requestBody, MessageKind requestKind, object requestPayload, Func<Envelope, bool> responseCondition, CancellationToken cancellationToken)
    {
        return SendAsync(connection, requestHeader, requestBody, requestKind, requestPayload, SendOptions.None, responseCondition, cancellationToken);
    }

    public static Task<Envelope> SendAsync(this TcpServerConnection connection, byte[] requestHeader, byte[] requestBody, MessageKind requestKind, object requestPayload, SendOptions sendOptions, Func<Envelope, bool> responseCondition, CancellationToken cancellationToken)
    {
        // The listener is attached before TrySend, because a response arriving before subscription
        // would pass unseen. The TrySend result is not checked, so after a failed send the task
        // ends only through disposal or cancellation.
        Task<Envelope> result = ReceiveAsync(connection, responseCondition, cancellationToken);
        connection.TrySend(requestHeader, requestBody, requestKind, requestPayload, sendOptions);
        return result;
    }

    public static Task<Envelope> ReceiveAsync(this TcpServerConnection connection, Func<Envelope, bool> predicate, CancellationToken cancellationToken)
    {
        TcpServerConnection client = connection;
        if (client == null)
        {
            throw new ArgumentNullException(ResourceStringDecoder.DecodeString(923207811));
        }
        // The TrySet calls let whichever of match, disposal or cancellation comes first decide the
        // result; later calls do nothing.
        TaskCompletionSource<Envelope> completion = new TaskCompletionSource<Envelope>();

        void OnResponse(object sender, DataReceivedEventArgs e)
        {
            // Envelopes the predicate rejects are ignored and the handler stays subscribed.
            if (predicate(e.Message))
            {
                client.RemoveMessageReceived(OnResponse);
                client.RemoveDisposed(OnDisconnected);
                completion.TrySetResult(e.Message);
            }
        }

        void OnDisconnected(object sender, EventArgs e)
        {
            client.RemoveMessageReceived(OnResponse);
            completion.TrySetException(new SocketClosedException());
        }

        void OnCancelled()
        {
            client.RemoveMessageReceived(OnResponse);
            client.RemoveDisposed(OnDisconnected);
            completion.TrySetCanceled();
        }

        cancellationToken.Register(OnCancelled);
        client.AddMessageReceived(OnResponse);
        client.AddDisposed(OnDisconnected);
        // Readiness is checked after subscribing, so a connection that closed before this point
        // fails the task at once instead of leaving it pending.
        if (!client.IsReady())
        {
            client.RemoveMessageReceived(OnResponse);
            client.RemoveDisposed(OnDisconnected);
            completion.TrySetException(new SocketClosedException());
            return completion.Task;
        }
        return completion.Task;
    }
}
