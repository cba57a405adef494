/*
 * Implements IAsyncResult as a plain holder: each interface property only reads a field, and the
 * code running the operation fills those fields through the matching Set methods. Nothing is
 * computed or awaited here, so AsyncWaitHandle stays null until SetWaitHandle is called.
 */
using System;
using System.Threading;

internal sealed class AsyncResult : IAsyncResult
{
    private object _asyncState;
    private WaitHandle _asyncWaitHandle;
    private bool _completedSynchronously;
    private bool _isCompleted;

    public object AsyncState
    {
        get { return _asyncState; }
    }

    public void SetAsyncState(object state)
    {
        _asyncState = state;
    }

    public WaitHandle AsyncWaitHandle
    {
        get { return _asyncWaitHandle; }
    }

    public void SetWaitHandle(WaitHandle waitHandle)
    {
        _asyncWaitHandle = waitHandle;
    }

    public bool CompletedSynchronously
    {
        get { return _completedSynchronously; }
    }

    public void SetCompletedSynchronously(bool completedSynchronously)
    {
        _completedSynchronously = completedSynchronously;
    }

    public bool IsCompleted
    {
        get { return _isCompleted; }
    }

    public void SetCompleted(bool isCompleted)
    {
        _isCompleted = isCompleted;
    }
}
