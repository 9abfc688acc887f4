/// <summary>
/// The queued sender base (001 <c>QueuedTransport</c>, 003 <c>PacketQueueSender</c>, 004
/// <c>PacketSender</c>): what it receives goes to its subscribers on the informer thread.
/// </summary>
internal partial class QueuedTransport
{
    /// <summary>
    /// Queues a received frame (bytes, or a packet from a subclass) for <see cref="RaiseMessageSent"/>
    /// and wakes the informer thread, starting it when none runs.
    /// </summary>
    protected void InformQueueForSending(object oFrameData)
    {
        WorkerState informer;
        using (lckQueue.EnterScope())
        {
            queueToProcess.Enqueue(oFrameData);
            if (ciConnectionInformer == null || ciConnectionInformer.stopRequested)
            {
                CreateInformerThread();
            }
            informer = ciConnectionInformer;
        }
        informer.wakeSignal.Set();
    }
}
