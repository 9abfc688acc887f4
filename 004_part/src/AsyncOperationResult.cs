/*
 * Holds the state of an asynchronous operation behind the IAsyncResult interface: each of its four
 * properties only reads a stored field, and each has a matching Set method that the code running
 * the operation calls to fill it in.
 */
using System;
using System.Threading;

internal sealed class AsyncOperationResult : IAsyncResult
{
    private object _asyncState;
    private WaitHandle _asyncWaitHandle;
    private bool _completedSynchronously;
    private bool _isCompleted;

    public object AsyncState
    {
        get
        {
            return _asyncState;
        }
    }

    public void SetAsyncState(object value)
    {
        _asyncState = value;
    }

    /// <summary>
    /// Stays null until SetAsyncWaitHandle is called; nothing here creates or signals a handle.
    /// </summary>
    public WaitHandle AsyncWaitHandle
    {
        get
        {
            return _asyncWaitHandle;
        }
    }

    public void SetAsyncWaitHandle(WaitHandle value)
    {
        _asyncWaitHandle = value;
    }

    public bool CompletedSynchronously
    {
        get
        {
            return _completedSynchronously;
        }
    }

    public void SetCompletedSynchronously(bool value)
    {
        _completedSynchronously = value;
    }

    public bool IsCompleted
    {
        get
        {
            return _isCompleted;
        }
    }

    public void SetIsCompleted(bool value)
    {
        _isCompleted = value;
    }
}
