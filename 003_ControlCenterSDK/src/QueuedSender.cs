/*
 * Sits between a ProxySettings2 channel and its users, with one queue for each direction. Received
 * payloads are copied, queued under receivedQueueLock, and handed to WriteQueued by a background
 * thread that an AutoResetEvent wakes. Send can encrypt and length-prefix the data. While the base
 * reports buffering, Send queues a copy; FlushPending sends one queued packet per call and raises
 * Drained once the queue is empty. Connect starts a worker if none is live, and Reset stops the
 * worker and clears both queues and counters.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

internal class QueuedSender : ProxySettings2
{
	/// <summary>
	/// Makes sure the congestion message is logged once, until Reset clears it.
	/// </summary>
	private bool abortedDiscardTicked;

	private bool internalDisposed;

	/// <summary>
	/// Total length of the arrays in bufferQueue. Send adds to it and FlushPending subtracts from
	/// it.
	/// </summary>
	private int bufferedBytes;

	private Queue<byte[]> bufferQueue = new Queue<byte[]>();

	private Queue<object> threadSafeReceivedQueue = new Queue<object>();

	private readonly object receivedQueueLock = new object();

	/// <summary>
	/// Identifies the live worker; a thread whose SendWorker is no longer stored here exits.
	/// </summary>
	private SendWorker processContext;

	private EventHandler bufferEmptyHandler;

	public QueuedSender(string name, ChannelOptions channelOptions, ChannelFlags options)
		: base(name, channelOptions, options)
	{
	}

	public QueuedSender(string name, Socket socket, bool swopRecieveAction, ChannelOptions channelOptions, ChannelFlags options)
		: base(name, socket, swopRecieveAction, channelOptions, options)
	{
	}

	public QueuedSender(string name, ProxySettings2 connection, bool swopRecieveAction, ChannelOptions channelOptions, ChannelFlags options)
		: base(name, connection, swopRecieveAction, channelOptions, options)
	{
	}

	public override event EventHandler Drained
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			bufferEmptyHandler = (EventHandler)Delegate.Combine(bufferEmptyHandler, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			bufferEmptyHandler = (EventHandler)Delegate.Remove(bufferEmptyHandler, value);
		}
	}

	private void OnThreadSafeReceivedRoutine()
	{
		// Reset followed by Connect stores a new SendWorker, so the old thread sees the mismatch
		// and leaves the new one in charge.
		SendWorker processContext = this.processContext;
		while (processContext != null && processContext == this.processContext)
		{
			processContext.wakeSignal.WaitOne();
			if (internalDisposed || processContext.stopRequested || processContext != this.processContext || !IsConnected())
			{
				break;
			}
			Queue<object> queue;
			lock (receivedQueueLock)
			{
				queue = threadSafeReceivedQueue;
				// Swapping in an empty queue lets EnqueueObject keep adding while this batch is
				// written outside the lock. Items left after the break below are not written.
				threadSafeReceivedQueue = new Queue<object>();
			}
			foreach (object item in queue)
			{
				WriteQueued(item);
				if (processContext != this.processContext)
				{
					break;
				}
			}
		}
		// Clears the field only if it was not replaced, so a newer worker is never detached.
		if (this.processContext == processContext)
		{
			this.processContext = null;
		}
	}

	protected virtual void WriteQueued(object data)
	{
		// EnqueueObject takes any object; this default expects the byte[] copies from
		// OnDataReceived, so subclasses that queue other types override it.
		byte[] array = (byte[])data;
		InvokeRecieveSized(array, 0, array.Length);
	}

	protected override void FlushPending()
	{
		Queue<byte[]> queue = bufferQueue;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(queue, ref lockTaken);
			if (bufferQueue.Count > 0)
			{
				byte[] array = bufferQueue.Dequeue();
				bufferedBytes -= array.Length;
				// Calls base.Send, so data that is already framed is neither encrypted again nor
				// queued again.
				base.Send(array, 0, array.Length);
				return;
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(queue);
			}
		}
		if (bufferEmptyHandler != null)
		{
			bufferEmptyHandler(this, EventArgs.Empty);
		}
	}

	public override bool Send(byte[] data, int offset, int length)
	{
		if (!IsConnected())
		{
			return false;
		}
		byte[] array;
		byte[] array2;
		if (bCrypto)
		{
			array = transactionCrypt.Encrypt(data, offset, length);
			array2 = new byte[array.Length + 2];
			// Two-byte length prefix in machine byte order. For example, 300 encrypted bytes give
			// a 302-byte frame. The ushort cast keeps only the low 16 bits of the length.
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)array.Length), 0, array2, 0, 2);
			Buffer.BlockCopy(array, 0, array2, 2, array.Length);
			data = array2;
			offset = 0;
			length = array2.Length;
		}
		lock (oHold)
		{
			if (IsBufferingData())
			{
				lock (bufferQueue)
				{
					// Checks the total before adding. With 499000 bytes queued, a 5000-byte packet
					// is still accepted (504000 total), and later packets are dropped with false
					// until the queue drains below the threshold.
					if ((GetOptions() & ChannelFlags.DiscardPackectsOnThresholdReached) == ChannelFlags.DiscardPackectsOnThresholdReached && bufferedBytes > 500000)
					{
						if (!abortedDiscardTicked)
						{
							Logger.LogMessage(LocalizationLookup.CCSDK_MESSAGE_CRITICAL_PACKAGE_CONGESTION);
							abortedDiscardTicked = true;
						}
						return false;
					}
					// Stores a copy, because the caller may reuse its buffer after Send returns.
					array = new byte[length];
					Buffer.BlockCopy(data, offset, array, 0, length);
					bufferedBytes += array.Length;
					bufferQueue.Enqueue(array);
					return true;
				}
			}
			base.Send(data, offset, length);
		}
		return true;
	}

	protected override void OnDataReceived(byte[] buffer, int payloadOffset, int payloadLength, IPEndPoint endPoint)
	{
		byte[] array = new byte[payloadLength];
		Buffer.BlockCopy(buffer, payloadOffset, array, 0, payloadLength);
		EnqueueObject(array);
	}

	protected void EnqueueObject(object data)
	{
		object obj = receivedQueueLock;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			threadSafeReceivedQueue.Enqueue(data);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
		if (processContext != null)
		{
			processContext.wakeSignal.Set();
		}
	}

	public override bool Connect()
	{
		if (processContext == null || processContext.stopRequested)
		{
			BootstrapNetworkThread();
		}
		return base.Connect();
	}

	private void BootstrapNetworkThread()
	{
		processContext = new SendWorker();
		processContext.thread = new Thread(OnThreadSafeReceivedRoutine);
		processContext.thread.IsBackground = true;
		processContext.thread.Start();
	}

	private void CloseProcessContext()
	{
		if (processContext != null && !processContext.stopRequested)
		{
			processContext.stopRequested = true;
			// Wakes the thread so it leaves WaitOne and sees stopRequested.
			processContext.wakeSignal.Set();
		}
	}

	public override void Reset()
	{
		try
		{
			CloseProcessContext();
			bufferQueue.Clear();
			threadSafeReceivedQueue.Clear();
			bufferedBytes = 0;
			abortedDiscardTicked = false;
			base.Reset();
		}
		catch
		{
		}
	}

	protected override void Dispose(bool disposeManaged)
	{
		if (!internalDisposed)
		{
			if (disposeManaged)
			{
				// Stops the worker and empties the queues before the base releases the channel.
				Reset();
			}
			internalDisposed = true;
		}
		base.Dispose(disposeManaged);
	}

	private sealed class SendWorker
	{
		public bool stopRequested;

		public Thread thread;

		public AutoResetEvent wakeSignal = new AutoResetEvent(false);
	}
}
