/*
 * Turns the event-driven MessageClient into awaitable request/response calls. AwaitResponseAsync
 * attaches a message handler and a closed handler to the client and registers a cancellation
 * callback. It then completes a TaskCompletionSource with whichever comes first: a message the
 * filter accepts, the closed event, or cancellation. SendAndAwaitAsync sets up that waiter before
 * it calls __nc230fcf598669118f9b2da6d. Any message raised during or right after that call
 * therefore reaches the filter.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

static class AwaitableExtensions
{
    public static Task<ProtectedPayload> SendAndAwaitAsync(this MessageClient client,
        byte[] token,
        byte[] name,
        PayloadKind kind,
        object sender,
        Func<ProtectedPayload, bool> filter, // message filter
        CancellationToken cancellationToken) // cancel
    {
        // Forwards to the overload below with the default DeliveryMode value.
        return client.SendAndAwaitAsync(token, name, kind, sender, default(DeliveryMode), filter, cancellationToken);
    }

    public static Task<ProtectedPayload> SendAndAwaitAsync(this MessageClient client,
        byte[] token,
        byte[] name,
        PayloadKind kind,
        object sender,
        DeliveryMode mode,
        Func<ProtectedPayload, bool> filter, // message filter
        CancellationToken cancellationToken) // cancel
    {
        // The waiter must exist before the send below, so its handlers are already attached when a
        // reply can arrive.
        Task<ProtectedPayload> task = client.AwaitResponseAsync(filter, cancellationToken);
        client.__nc230fcf598669118f9b2da6d(token, name, kind, sender, mode);

        return task;
    }

    public static Task<ProtectedPayload> AwaitResponseAsync(this MessageClient client, Func<ProtectedPayload, bool> filter, CancellationToken cancellationToken)
    {
        // Only the client is checked here. A null filter throws later, inside HandleMessage, when
        // the first message arrives.
        if (client == null) throw new ArgumentNullException(ResourceStringLoader.GetString(1742158047));

        var task = new TaskCompletionSource<ProtectedPayload>();
        cancellationToken.Register(HandleCancelled);

        // __naedc950d61c1773018d56cc3 and __n94238cb6c0ee346cf6f65fc6 attach the handlers.
        // __n765c94e88766bdc3831ca50b and __n11da9e53febc8b96fbef7778 are the calls used to detach
        // them again.
        client.__naedc950d61c1773018d56cc3(HandleMessage);
        client.__n94238cb6c0ee346cf6f65fc6(HandleClosed);

        // If __n140f1b8c15eeb76b9640c0b3 returns false, both handlers are detached at once and the
        // returned task is already faulted with ChannelException.
        bool connected = client.__n140f1b8c15eeb76b9640c0b3();
        if (!connected)
        {
            client.__n765c94e88766bdc3831ca50b(HandleMessage);
            client.__n11da9e53febc8b96fbef7778(HandleClosed);
            task.TrySetException(new ChannelException());
        }
        return task.Task;

        void HandleMessage(object sender, MessageEventArgs message)
        {
            // Messages the filter rejects leave the subscription in place, so the waiter keeps
            // listening.
            if (!filter(message.cof)) return;
            client.__n765c94e88766bdc3831ca50b(HandleMessage); // unsubscribe from events
            client.__n11da9e53febc8b96fbef7778(HandleClosed);
            // The TrySet calls let only the first of message, close or cancellation decide the
            // outcome. Later attempts return false.
            task.TrySetResult(message.cof);
        }

        // disconnect: set exception
        void HandleClosed(object sender, EventArgs e)
        {
            client.__n765c94e88766bdc3831ca50b(HandleMessage);
            task.TrySetException(new ChannelException());
        }

        // Runs on cancellation of the token. It detaches both handlers and moves the task to the
        // Canceled state.
        void HandleCancelled()
        {
            client.__n765c94e88766bdc3831ca50b(HandleMessage);
            client.__n11da9e53febc8b96fbef7778(HandleClosed);
            task.TrySetCanceled();
        }
    }
}
