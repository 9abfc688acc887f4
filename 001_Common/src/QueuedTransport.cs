/*
 * Decorates an IChannel with a send queue and a separate delivery thread for received data.
 * TrySend copies each payload into a BlockingCollection, encrypting and length-prefixing it first
 * when a cipher is set. A long-running task consumes that queue and forwards one buffer at a time
 * to the inner channel, holding a one-slot semaphore until OnClosed releases it or the send fails.
 * Data from the inner channel is copied in OnDataReceived and passed to InformQueueForSending, and
 * an informer thread swaps out queueToProcess and raises dataReceived for each buffer. Disposal
 * stops the informer before the sender.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

internal partial class QueuedTransport : ChannelDecorator
{
    /// <summary>
    /// Ensures the queue-full warning is logged once; CleanupWorkerThread resets it.
    /// </summary>
    private bool bWarnSendThresholdReached = false;

    private BlockingCollection<byte[]> blkSendQueue;

    private CancellationTokenSource ctsSender;

    private Task tskSender;

    private SemaphoreSlim ssSendMaxOpConcurent;

    private WorkerState ciConnectionInformer;

    private DataEventHandler dataReceived;

    /// <summary>
    /// Managed thread id of the sender task, or -1 when none is recorded; compared with the
    /// caller's id so no thread waits on itself.
    /// </summary>
    private int iProcessingThreadId = -1;

    private Queue<object> queueToProcess = new Queue<object>();

    /// <summary>
    /// lckQueue guards the swap of queueToProcess; lckDispose keeps disposal passes from
    /// overlapping.
    /// </summary>
    private readonly Lock lckQueue = new Lock();
    private readonly Lock lckDispose = new Lock();

    public QueuedTransport(IChannel channel) : base(channel)
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        ResetQueue();
        ResetStates();
    }

    private void ResetQueue()
    {
        queueToProcess = new Queue<object>();
    }

    private void ResetStates()
    {
        // A sender that is still running and has recorded its thread is kept, along with its
        // queue, semaphore and token source.
        if (tskSender != null && !tskSender.IsCompleted && iProcessingThreadId != -1)
        {
            return;
        }

        CreateSendQueue();
        ctsSender = new CancellationTokenSource();
        ssSendMaxOpConcurent = new SemaphoreSlim(1, 1);
        // LongRunning gives the blocking consumer a dedicated thread instead of holding a pool
        // thread.
        tskSender = Task.Factory.StartNew(ProcessingTask, ctsSender.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
    }

    private void CreateSendQueue()
    {
        // With DiscardPackectsOnThresholdReached the queue holds at most 500000 buffers and
        // TrySend drops further ones; otherwise it is unbounded.
        blkSendQueue = ((GetSettings() & ChannelSettings.DiscardPackectsOnThresholdReached) == ChannelSettings.DiscardPackectsOnThresholdReached) ? new BlockingCollection<byte[]>(500000) : new BlockingCollection<byte[]>();
    }

    /// <summary>
    /// Add and Remove use a lock-free loop: the new delegate is stored only if the field still
    /// holds the value it was built from, otherwise the loop retries with the newer value.
    /// </summary>
    public override void AddDataReceived(DataEventHandler handler)
    {
        DataEventHandler current = dataReceived;
        DataEventHandler expected;
        do
        {
            expected = current;
            DataEventHandler updated = (DataEventHandler)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref dataReceived, updated, expected);
        }
        while (!ReferenceEquals(current, expected));
    }

    public override void RemoveDataReceived(DataEventHandler handler)
    {
        DataEventHandler current = dataReceived;
        DataEventHandler expected;
        do
        {
            expected = current;
            DataEventHandler updated = (DataEventHandler)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref dataReceived, updated, expected);
        }
        while (!ReferenceEquals(current, expected));
    }

    public override void StartConnection(IPEndPoint ReceiverIPEndPoint)
    {
        // Each StartConnection overload resets the receive queue and, unless a sender is still
        // running, the send state before the inner channel connects.
        InitializeComponent();
        inner.Connect(ReceiverIPEndPoint);
    }

    public override void StartConnection(string receiverIpAddress, int receiverPort)
    {
        InitializeComponent();
        inner.Connect(receiverIpAddress, receiverPort);
    }

    public override void StartConnection(string receiverIpAddress, int receiverPort, ConnectionOptions connectionOptions)
    {
        InitializeComponent();
        inner.Connect(receiverIpAddress, receiverPort, connectionOptions);
    }

    public override void StartConnection(string receiverIpAddress, int receiverPort, ConnectionOptions connectionOptions, string ClientCertificatePath, int ClientCertificateType, string ClientCertificatePassword, string TargetHost)
    {
        InitializeComponent();
        inner.Connect(receiverIpAddress, receiverPort, connectionOptions, ClientCertificatePath, ClientCertificateType, ClientCertificatePassword, TargetHost);
    }

    public override bool TrySend(byte[] bPayload, int iStart = 0, int? iSize = null)
    {
        byte[] bSource;
        int iSourceOffset;
        int iCopySize;
        // A null iSize means the whole array length, whatever iStart is.
        int num = iSize ?? bPayload.Length;
        if (!IsReady())
        {
            return false;
        }
        if (HasCipher())
        {
            byte[] bEncryptedPayload = cipher.Encrypt(bPayload, iStart, num);
            // The frame is a two-byte length in BitConverter's machine byte order followed by the
            // ciphertext; for example, 10 encrypted bytes become 12 bytes starting 0x0A 0x00 on
            // little-endian hardware. The ushort prefix can only represent lengths up to 65535.
            byte[] bLength = BitConverter.GetBytes((ushort)bEncryptedPayload.Length);
            byte[] bFramedPayload = new byte[bEncryptedPayload.Length + 2];
            Buffer.BlockCopy(bLength, 0, bFramedPayload, 0, 2);
            Buffer.BlockCopy(bEncryptedPayload, 0, bFramedPayload, 2, bEncryptedPayload.Length);
            bSource = bFramedPayload;
            iSourceOffset = 0;
            iCopySize = bFramedPayload.Length;
        }
        else
        {
            bSource = bPayload;
            iSourceOffset = iStart;
            iCopySize = num;
        }

        // The queued buffer is a private copy, so the caller may reuse its array once TrySend
        // returns.
        byte[] bMsgBuffer = new byte[iCopySize];
        Buffer.BlockCopy(bSource, iSourceOffset, bMsgBuffer, 0, iCopySize);
        try
        {
            // Sends are rejected once cleanup has completed adding or cancelled the sender.
            if (blkSendQueue.IsAddingCompleted || ctsSender.Token.IsCancellationRequested)
            {
                return false;
            }

            // TryAdd without a timeout returns false at once only when the bounded queue is full;
            // the buffer is then dropped.
            if (!blkSendQueue.TryAdd(bMsgBuffer))
            {
                if (!bWarnSendThresholdReached)
                {
                    Log.Logger.Warning(ResourceStringDecoder.DecodeString(923213439));
                    bWarnSendThresholdReached = true;
                }
                return false;
            }
        }
        catch (Exception ex)
        {
            bool sendQueueHasBeenCleaned;
            // These three exception types are treated as the queue having been completed, disposed
            // or cleared by cleanup on another thread, so they return false without logging; any
            // other exception is logged.
            if (ex is not ObjectDisposedException && ex is not InvalidOperationException && ex is not NullReferenceException)
            {
                sendQueueHasBeenCleaned = false;
            }
            else
            {
                sendQueueHasBeenCleaned = true;
            }
            if (!sendQueueHasBeenCleaned)
            {
                Log.Logger.Error(ex, ResourceStringDecoder.DecodeString(923213328));
            }
            return false;
        }
        return true;
    }

    public override bool IsConnected()
    {
        return inner.IsConnected();
    }

    protected override void OnDisposing()
    {
        try
        {
            // Both shutdown steps run under lckDispose, and any exception from them is swallowed.
            using (lckDispose.EnterScope())
            {
                CloseInformer();
                CleanupWorkerThread();
            }
        }
        catch
        {
        }
    }

    private void CloseInformer()
    {
        if (ciConnectionInformer != null && !ciConnectionInformer.stopRequested)
        {
            ciConnectionInformer.stopRequested = true;
            ciConnectionInformer?.wakeSignal?.Set();
            Thread? inf = ciConnectionInformer?.worker;
            // Joining is skipped on the informer's own thread, where it would wait on itself;
            // otherwise it waits up to one second.
            if (inf != null && Environment.CurrentManagedThreadId != inf.ManagedThreadId && !inf.Join(1000))
            {
                Log.Logger.Error(ResourceStringDecoder.DecodeString(923213480));
            }
        }
    }

    private void CleanupWorkerThread()
    {
        if (tskSender == null)
        {
            return;
        }
        bool bCallerIsNotSender = iProcessingThreadId != Environment.CurrentManagedThreadId; // true means caller is not the sender task; we should wait for the task completion.
        try
        {
            if (!blkSendQueue.IsAddingCompleted)
            {
                // Completing adding lets the consuming loop drain what is left and then end
                // normally.
                blkSendQueue.CompleteAdding();
            }

            // Waits up to 5 s for the drain, then cancels and waits up to 5 s more, so shutdown
            // can block about 10 s.
            if (bCallerIsNotSender && !tskSender.Wait(5000) && !ctsSender.IsCancellationRequested)
            {
                ctsSender.Cancel();
                if (!tskSender.Wait(5000))
                {
                    Log.Logger.Warning(ResourceStringDecoder.DecodeString(923213660));
                }
            }
        }
        catch (AggregateException e)
        {
            // Wait throws AggregateException when the task was canceled or faulted; only faults
            // that are not cancellations are logged.
            bool bIsCancellationException = e.InnerExceptions.All((Exception ex) => ex is TaskCanceledException || ex is OperationCanceledException);
            if (!bIsCancellationException)
            {
                Log.Logger.Warning(e, ResourceStringDecoder.DecodeString(923213799));
            }
        }
        finally
        {
            // The queue and token source are disposed only when the sender has finished and is not
            // the caller; the state fields are reset in every case, so a later ResetStates starts
            // a new sender.
            if (bCallerIsNotSender && tskSender.IsCompleted)
            {
                blkSendQueue?.Dispose();
                blkSendQueue = null;
                ctsSender?.Dispose();
                ctsSender = null;
            }
            tskSender = null;
            iProcessingThreadId = -1;
            bWarnSendThresholdReached = false;
        }
    }

    protected override void OnClosed()
    {
        // Releasing the semaphore lets ProcessingTask send the next queued buffer.
        ssSendMaxOpConcurent.Release();
    }

    protected override void OnDataReceived(byte[] bOriginalBuffer, int iStart, int iSize)
    {
        // The data is copied because the inner channel's buffer may be reused after this call
        // returns.
        byte[] bCopiedBuffer = new byte[iSize];
        Buffer.BlockCopy(bOriginalBuffer, iStart, bCopiedBuffer, 0, iSize);
        InformQueueForSending(bCopiedBuffer);
    }

    private void ProcessingTask()
    {
        try
        {
            // The thread id is recorded first so ResetStates and CleanupWorkerThread can recognise
            // this thread.
            iProcessingThreadId = Environment.CurrentManagedThreadId;
            using IEnumerator<byte[]> enumerator = blkSendQueue.GetConsumingEnumerable(ctsSender.Token).GetEnumerator();
            while (enumerator.MoveNext())
            {
                byte[] bMsgBuffer = enumerator.Current;
                // Blocks while the previous send is still outstanding; cancellation throws
                // OperationCanceledException, which ends the task quietly.
                ssSendMaxOpConcurent.Wait(ctsSender.Token);
                if (inner.TrySend(bMsgBuffer, 0, bMsgBuffer.Length))
                {
                    continue;
                }

                Log.Logger.Warning(ResourceStringDecoder.DecodeString(923213732));
                // A failed send releases the slot itself, and the buffer is dropped.
                ssSendMaxOpConcurent.Release();
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex2)
        {
            Log.Logger.Error(ex2, ResourceStringDecoder.DecodeString(923213715));
        }
    }

    private void CreateInformerThread()
    {
        ciConnectionInformer = new WorkerState
        {
            worker = new Thread(InformeSender)
        };
        // A background thread does not keep the process alive.
        ciConnectionInformer.worker.IsBackground = true;
        ciConnectionInformer.worker.Start();
    }

    private void InformeSender()
    {
        // The captured state is compared with the field on every pass, so replacing or clearing
        // ciConnectionInformer ends this loop.
        WorkerState connectionInformer = ciConnectionInformer;
        if (connectionInformer == null)
        {
            return;
        }
        while (connectionInformer == ciConnectionInformer)
        {
            connectionInformer.wakeSignal.WaitOne();
            if (IsDisposed || connectionInformer.stopRequested || connectionInformer != ciConnectionInformer || !IsReady())
            {
                break;
            }
            Queue<object> queue;
            using (lckQueue.EnterScope())
            {
                // The whole queue is swapped out under the lock and drained outside it, so
                // producers are not blocked while handlers run.
                queue = queueToProcess;
                ResetQueue();
            }
            while (queue.Count > 0)
            {
                RaiseMessageSent(queue.Dequeue());
                if (IsDisposed || connectionInformer.stopRequested || connectionInformer != ciConnectionInformer || !IsReady())
                {
                    break;
                }
            }
        }
        // Clears the field only if no newer informer has replaced it.
        if (ciConnectionInformer == connectionInformer)
        {
            ciConnectionInformer = null;
        }
    }

    protected virtual void RaiseMessageSent(object oFrameData)
    {
        byte[] array = (byte[])oFrameData;
        try
        {
            // The delegate is read once into a local so a concurrent RemoveDataReceived cannot
            // null it between check and call; handler exceptions are logged and not propagated.
            DataEventHandler onDataReceived = dataReceived;
            if (onDataReceived == null)
            {
                return;
            }
            DataEventArgs eventArgs = new DataEventArgs();
            eventArgs.Buffer = array;
            eventArgs.Offset = 0;
            eventArgs.Length = array.Length;
            onDataReceived(this, eventArgs);
        }
        catch (Exception e)
        {
            Log.Logger.Error(e, e.Message);
        }
    }

    private sealed class WorkerState
    {
        public bool stopRequested;

        public Thread worker;

        public AutoResetEvent wakeSignal = new AutoResetEvent(false);
    }
}
