/*
 * Holds the four IAsyncResult values in plain fields that the owner fills through setter methods.
 * Nothing here signals, locks or checks that the values agree, so the creator must set the flags
 * and handle before callers read them.
 */
using System.Threading;

/* Simple implementation of the IAsyncResult interface. */
internal sealed class AsyncResult : System.IAsyncResult
{
    private object _state;
    private WaitHandle _waitHandle;
    private bool _completedSynchronously;
    private bool _isCompleted;

    public object AsyncState
    {
        get { return _state; }
    }

    public void SetAsyncState(object state)
    {
        this._state = state;
    }

    /// <summary>
    /// Returns null until SetAsyncWaitHandle has been called, because the field starts unset.
    /// </summary>
    public System.Threading.WaitHandle AsyncWaitHandle
    {
        get { return _waitHandle; }
    }

    public void SetAsyncWaitHandle(WaitHandle waitHandle)
    {
        this._waitHandle = waitHandle;
    }

    public bool CompletedSynchronously
    {
        get { return _completedSynchronously; }
    }

    public void SetCompletedSynchronously(bool completedSynchronously)
    {
        this._completedSynchronously = completedSynchronously;
    }

    public bool IsCompleted
    {
        get { return _isCompleted; }
    }

    public void SetIsCompleted(bool isCompleted)
    {
        this._isCompleted = isCompleted;
    }
}
