/*
 * Extends ChannelBase with two queues. Outgoing data goes straight to base.Send or, while hud() is
 * true, into a byte-counted send queue. SendNextChunk empties that queue one buffer per call and
 * raises the queue-drained event once it finds the queue empty. Received data is copied into a
 * receive queue, which a background worker thread swaps out and passes item by item to SendChunk.
 * Open starts that worker; Stop signals it to end and clears both queues.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

internal class QueuedSocketChannel : ChannelBase
{
    /// <summary>
    /// Keeps the discard warning to one per Stop cycle; Stop resets it.
    /// </summary>
    private bool discardWarningLogged;

    private bool disposed;

    /// <summary>
    /// Running total of the bytes held in sendQueue, adjusted under the sendQueue lock by Send and
    /// SendNextChunk.
    /// </summary>
    private int queuedBytes;

    private readonly Queue<byte[]> sendQueue;

    /// <summary>
    /// Not readonly, because the worker replaces it with a fresh queue under receiveQueueLock.
    /// </summary>
    private Queue<object> receiveQueue;

    private readonly object receiveQueueLock = new object();

    private SendWorker sendWorker;

    private EventHandler queueDrained;

    public QueuedSocketChannel(string endpointDescriptor, ChannelKind originDevice, ChannelOptions reconnectAndTransmitContinuosly)
        : base(endpointDescriptor, originDevice, reconnectAndTransmitContinuosly)
    {
        sendQueue = new Queue<byte[]>();
        receiveQueue = new Queue<object>();
    }

    public QueuedSocketChannel(string endpointDescriptor, Socket clientSocket, bool deriveReceiveThreadFromConnection, ChannelKind originDevice, ChannelOptions reconnectAndTransmitContinuosly)
        : base(endpointDescriptor, clientSocket, deriveReceiveThreadFromConnection, originDevice, reconnectAndTransmitContinuosly)
    {
        sendQueue = new Queue<byte[]>();
        receiveQueue = new Queue<object>();
    }

    public QueuedSocketChannel(string endpointDescriptor, ChannelBase dataSource, bool deriveReceiveThreadFromConnection, ChannelKind originDevice, ChannelOptions reconnectAndTransmitContinuosly)
        : base(endpointDescriptor, dataSource, deriveReceiveThreadFromConnection, originDevice, reconnectAndTransmitContinuosly)
    {
        sendQueue = new Queue<byte[]>();
        receiveQueue = new Queue<object>();
    }

    /// <summary>
    /// Lock-free subscribe: Delegate.Combine builds a new delegate, and CompareExchange installs it
    /// only if queueDrained still holds the value read. Otherwise the loop retries with the current
    /// value, so concurrent adds are not lost.
    /// </summary>
    [SpecialName]
    public override void AddQueueDrained(EventHandler handler)
    {
        EventHandler eventHandler = queueDrained;
        EventHandler test_target;
        do
        {
            test_target = eventHandler;
            EventHandler test_value = (EventHandler)Delegate.Combine(test_target, handler);
            eventHandler = Interlocked.CompareExchange(ref queueDrained, test_value, test_target);
        }
        while ((object)eventHandler != test_target);
    }

    [SpecialName]
    public override void RemoveQueueDrained(EventHandler handler)
    {
        EventHandler eventHandler = queueDrained;
        EventHandler test_target;
        do
        {
            test_target = eventHandler;
            EventHandler test_value = (EventHandler)Delegate.Remove(test_target, handler);
            eventHandler = Interlocked.CompareExchange(ref queueDrained, test_value, test_target);
        }
        while ((object)eventHandler != test_target);
    }

    protected virtual void SendChunk(object chunk)
    {
        byte[] array = (byte[])chunk;
        hux(array, 0, array.Length);
    }

    /// <summary>
    /// Each call sends at most one queued buffer. The event is raised outside the lock, and only
    /// when nothing was left to send.
    /// </summary>
    protected override void SendNextChunk()
    {
        lock (sendQueue)
        {
            if (sendQueue.Count > 0)
            {
                byte[] array = sendQueue.Dequeue();
                queuedBytes -= array.Length;
                base.Send(array, 0, array.Length);
                return;
            }
        }
        queueDrained?.Invoke(this, EventArgs.Empty);
    }

    public override bool Send(byte[] data, int offset, int count)
    {
        // When hub() returns false, nothing is sent or queued and the caller gets false.
        if (!hub())
        {
            return false;
        }
        // When hts is set, the data is first encoded by FrameEncoder.cub and prefixed with its
        // length as two bytes in BitConverter's byte order, so a 300-byte encoded frame becomes
        // 302 bytes.
        if (hts)
        {
            byte[] array = FrameEncoder.cub(data, offset, count);
            byte[] array2 = new byte[array.Length + 2];
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)array.Length), 0, array2, 0, 2);
            Buffer.BlockCopy(array, 0, array2, 2, array.Length);
            data = array2;
            offset = 0;
            count = array2.Length;
        }
        lock (htl)
        {
            if (hud())
            {
                lock (sendQueue)
                {
                    // With DiscardPackectsOnThresholdReached set, new data is refused once more
                    // than 500000 bytes are waiting, and the caller sees false.
                    if (__nf7ae4d5a9853e3b958982834().HasFlag(ChannelOptions.DiscardPackectsOnThresholdReached) && queuedBytes > 500000)
                    {
                        if (!discardWarningLogged)
                        {
                            Logger.LogWarning(StringResolver.fgm(1213827696));
                            discardWarningLogged = true;
                        }
                        return false;
                    }
                    // Copying the range means later changes to the caller's buffer do not alter
                    // what is queued.
                    byte[] array3 = new byte[count];
                    Buffer.BlockCopy(data, offset, array3, 0, count);
                    queuedBytes += array3.Length;
                    sendQueue.Enqueue(array3);
                    return true;
                }
            }
            // When hud() is false the data bypasses the queue entirely.
            base.Send(data, offset, count);
        }
        return true;
    }

    protected override void OnReceive(byte[] data, int offset, int count, IPEndPoint remoteEnd)
    {
        // Copied so that the queued item does not share the caller's buffer.
        byte[] array = new byte[count];
        Buffer.BlockCopy(data, offset, array, 0, count);
        EnqueueReceived(array);
    }

    protected void EnqueueReceived(object item)
    {
        lock (receiveQueueLock)
        {
            receiveQueue.Enqueue(item);
        }
        // Items enqueued while no worker exists stay queued until a worker is started and
        // signalled by a later enqueue.
        if (sendWorker != null)
        {
            sendWorker.WakeSignal.Set();
        }
    }

    public override bool Open()
    {
        // A worker that was asked to stop but has not yet exited is replaced. The old thread then
        // sees it is no longer sendWorker and ends.
        SendWorker worker = sendWorker;
        if (worker == null || worker.StopRequested)
        {
            StartSendWorker();
        }
        return base.Open();
    }

    private void StartSendWorker()
    {
        sendWorker = new SendWorker
        {
            Thread = new Thread(delegate
            {
                if (sendWorker == null)
                {
                    return;
                }
                SendWorker target = sendWorker;
                while (target == sendWorker)
                {
                    target.WakeSignal.WaitOne();
                    if (disposed || target.StopRequested || target != sendWorker || !hub())
                    {
                        break;
                    }
                    // The queue is swapped under the lock and drained outside it, so
                    // EnqueueReceived does not wait while SendChunk runs. Items arriving meanwhile
                    // land in the new queue. Their Set leaves the event signalled, so they are
                    // handled on the next pass.
                    Queue<object> queue;
                    lock (receiveQueueLock)
                    {
                        queue = receiveQueue;
                        receiveQueue = new Queue<object>();
                    }
                    foreach (object item in queue)
                    {
                        SendChunk(item);
                        if (target != sendWorker)
                        {
                            break;
                        }
                    }
                }
                // Cleared only if no newer worker has been installed, so a replacement started by
                // Open keeps its reference.
                if (sendWorker == target)
                {
                    sendWorker = null;
                }
            })
        };
        sendWorker.Thread.IsBackground = true;
        sendWorker.Thread.Start();
    }

    private void StopSendWorker()
    {
        if (sendWorker != null && !sendWorker.StopRequested)
        {
            sendWorker.StopRequested = true;
            sendWorker.WakeSignal.Set();
        }
    }

    /// <summary>
    /// Any exception from these steps or from base.Stop is swallowed, so Stop does not throw.
    /// </summary>
    public override void Stop()
    {
        try
        {
            StopSendWorker();
            sendQueue.Clear();
            queuedBytes = 0;
            receiveQueue.Clear();
            discardWarningLogged = false;
            base.Stop();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Stop runs only on the first dispose with disposing true, while base.Dispose is called every
    /// time.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                Stop();
            }
            disposed = true;
        }
        base.Dispose(disposing);
    }

    private sealed class SendWorker
    {
        public bool StopRequested;

        public Thread Thread;

        public AutoResetEvent WakeSignal = new AutoResetEvent(false);
    }
}
