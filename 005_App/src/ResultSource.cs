using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Wraps a TaskCompletionSource that can be created again once its task has been finished.
/// </summary>
internal sealed class ResultSource<T>
{
    /// <summary>
    /// Guards creating and clearing _tcs; the completion calls read _tcs without it.
    /// </summary>
    private readonly object @lock = new object();
    private readonly TaskCreationOptions _options;
    private TaskCompletionSource<T> _tcs;
    /// <summary>
    /// Kept after the source is cleared, so GetTask still returns the finished task once the result
    /// is set.
    /// </summary>
    private Task<T> _task;

    /// <summary>
    /// Create a new TaskCompletionSource wrapper.
    /// </summary>
    /// <param name="options"></param>
    public ResultSource(TaskCreationOptions options = TaskCreationOptions.None)
    {
        _options = options;
    }

    /// <summary>
    /// Get the internal Task
    /// </summary>
    public Task<T> GetTask()
    {
        // Throws only before the first Begin, not after completion.
        if (_task == null)
            throw new InvalidOperationException(StringResolver.fgm(1213830061));
        return _task;
    }

    private void SetTask(Task<T> task)
    {
        _task = task;
    }

    /// <summary>
    /// Create the original TaskCompletionSource if none is active.
    /// </summary>
    /// <returns></returns>
    public bool TryBegin()
    {
        lock (this.@lock)
        {
            if (this._tcs != null)
                return false;

            this._tcs = new TaskCompletionSource<T>(_options);
            SetTask(_tcs.Task);
            return true;
        }
    }

    /// <summary>
    /// Create Task, throws if one is already active.
    /// </summary>
    public void Begin()
    {
        if (!TryBegin())
            throw new InvalidOperationException(StringResolver.fgm(1213830093));
    }

    #region Task Method
    /// <summary>
    /// Set Result for Task. Only first caller can finish this Task.
    /// </summary>
    /// <param name="result"></param>
    public void SetResult2(T result)
    {
        // SetResult throws if the task was already completed elsewhere, and ClearSource is then
        // skipped, so the source stays set.
        GetSource().SetResult(result);

        ClearSource();
    }

    /// <summary>
    /// Try to set Result for task. If no Task is active, do nothing.
    /// </summary>
    /// <param name="result"></param>
    public void TrySetResult(T result)
    {
        // Reads the field once so a concurrent ClearSource between the null test and the call
        // cannot cause a null reference.
        TaskCompletionSource<T> completionSource = _tcs;
        if (completionSource == null)
            return;

        completionSource.TrySetResult(result);

        // Clears even when TrySetResult lost, so the next TryBegin can create a new source.
        ClearSource();
    }

    /// <summary>
    /// Forward Task to running Cancel state. Only first caller can won.
    /// </summary>
    public void SetCanceled2()
    {
        GetSource().SetCanceled();

        ClearSource();
    }

    /// <summary>
    /// Forward Task to running Cancel sate. If no Task is active, do nothing.
    /// </summary>
    public void TrySetCanceled()
    {
        TaskCompletionSource<T> completionSource = this._tcs;
        if (completionSource == null)
            return;

        completionSource.TrySetCanceled();

        ClearSource();
    }

    /// <summary>
    /// Forward Task to Exception state. Only first caller can won.
    /// </summary>
    public void SetException3(Exception exception)
    {
        GetSource().SetException(exception);

        ClearSource();
    }

    /// <summary>
    /// Forward Task to Exception state. Only first caller can won.
    /// </summary>
    public void SetException2(IEnumerable<Exception> exceptions)
    {
        GetSource().SetException(exceptions);

        ClearSource();
    }

    /// <summary>
    /// Try to foward Task to Exception state. If no Task is active, do nothing
    /// </summary>
    /// <param name="exception"></param>
    public void TrySetException3(Exception exception)
    {
        if (_tcs == null)
            return;

        _tcs?.TrySetException(exception);
        ClearSource();
    }

    /// <summary>
    /// Try to foward Task to Exception state. If no Task is active, do nothing
    /// </summary>
    /// <param name="exceptions"></param>
    public void TrySetException2(IEnumerable<Exception> exceptions)
    {
        if (_tcs == null)
            return;

        _tcs?.TrySetException(exceptions);
        ClearSource();
    }

    /// <summary>
    /// CompletionSource is init
    /// </summary>
    /// <returns></returns>
    public bool IsStarted()
    {
        return _tcs != null;
    }
    #endregion

    private TaskCompletionSource<T> GetSource()
    {
        TaskCompletionSource<T> completionSource = this._tcs;
        if (completionSource == null)
            throw new InvalidOperationException(StringResolver.fgm(1213830114));

        return completionSource;
    }

    /// <summary>
    /// After this, IsStarted is false and TryBegin can start a new task; the old task stays in
    /// _task until then.
    /// </summary>
    private void ClearSource()
    {
        lock (@lock)
        {
            _tcs = null;
        }
    }
}
