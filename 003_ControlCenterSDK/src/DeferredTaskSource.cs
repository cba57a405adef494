/// <summary>
/// Hands out a task that one producer finishes later, one round at a time: TryCreateSource opens a
/// round, and a Set or TrySet call completes the task and clears the source, after which a new
/// round can open. The last task stays readable through GetTask after completion, so late callers
/// still see the finished result.
/// </summary>
internal sealed class DeferredTaskSource<T>
{
	private System.Threading.Tasks.TaskCompletionSource<T> source;

	private readonly object syncRoot = new object();

	private readonly System.Threading.Tasks.TaskCreationOptions creationOptions;

	private System.Threading.Tasks.Task<T> task;

	public DeferredTaskSource(System.Threading.Tasks.TaskCreationOptions p = System.Threading.Tasks.TaskCreationOptions.None)
	{
		creationOptions = p;
	}

	/// <summary>
	/// Throws until the first TryCreateSource; afterwards it returns the latest round's task, even
	/// after the source was cleared.
	/// </summary>
	public System.Threading.Tasks.Task<T> GetTask()
	{
		if (task == null)
		{
			throw new System.InvalidOperationException(StringDecoder.DecodeString(1400899912));
		}
		return task;
	}

	private void SetTask(System.Threading.Tasks.Task<T> p)
	{
		task = p;
	}

	/// <summary>
	/// Returns false without change while a round is still pending, so two callers cannot both open
	/// one; the lock makes the check and the creation one step.
	/// </summary>
	public bool TryCreateSource()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(obj, ref lockTaken);
			if (source != null)
			{
				return false;
			}
			source = new System.Threading.Tasks.TaskCompletionSource<T>(creationOptions);
			SetTask(source.Task);
			return true;
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	}

	public void EnsureSource()
	{
		if (!TryCreateSource())
		{
			throw new System.InvalidOperationException(StringDecoder.DecodeString(1400899752));
		}
	}

	/// <summary>
	/// The Set variants throw when no round is open; after completing the task they clear the
	/// source, so a later TryCreateSource can start a fresh task.
	/// </summary>
	public void SetResult2(T p)
	{
		GetSourceOrThrow().SetResult(p);
		ClearSource();
	}

	/// <summary>
	/// The Try variants do nothing when no round is open and ignore an already completed task, but
	/// they still clear the source.
	/// </summary>
	public void TrySetResult(T p)
	{
		System.Threading.Tasks.TaskCompletionSource<T> current = source;
		if (current == null)
		{
			return;
		}
		current.TrySetResult(p);
		ClearSource();
	}

	public void SetCanceled2()
	{
		GetSourceOrThrow().SetCanceled();
		ClearSource();
	}

	public void TrySetCanceled()
	{
		System.Threading.Tasks.TaskCompletionSource<T> current = source;
		if (current == null)
		{
			return;
		}
		current.TrySetCanceled();
		ClearSource();
	}

	public void SetException3(System.Exception p)
	{
		GetSourceOrThrow().SetException(p);
		ClearSource();
	}

	public void SetException2(System.Collections.Generic.IEnumerable<System.Exception> p)
	{
		GetSourceOrThrow().SetException(p);
		ClearSource();
	}

	public void TrySetException3(System.Exception p)
	{
		if (source != null)
		{
			source?.TrySetException(p);
			ClearSource();
		}
	}

	public void TrySetException2(System.Collections.Generic.IEnumerable<System.Exception> p)
	{
		if (source != null)
		{
			source?.TrySetException(p);
			ClearSource();
		}
	}

	public bool HasSource()
	{
		return source != null;
	}

	private System.Threading.Tasks.TaskCompletionSource<T> GetSourceOrThrow()
	{
		System.Threading.Tasks.TaskCompletionSource<T> taskCompletionSource = source;
		if (taskCompletionSource == null)
		{
			throw new System.InvalidOperationException(StringDecoder.DecodeString(1400899835));
		}
		return taskCompletionSource;
	}

	private void ClearSource()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(obj, ref lockTaken);
			source = null;
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	}
}
