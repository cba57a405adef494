/*
 * Connects on demand to a local named pipe, sends framed packets over it and starts a background
 * receive loop. Packets are built here and encoded by PacketCodec, with payloads serialized by
 * ObjectSerializer. Connect must run before either send method, because WritePacket uses the pipe
 * field directly. Handler registration is lock-free, while connection setup is serialized on
 * syncRoot.
 */
using System;
using System.IO.Pipes;
using System.Threading;


internal sealed partial class PipeClient : IDisposable
{
	public delegate void MessageHandler(Packet msg);

	private MessageHandler messageReceived = null;

	private NamedPipeClientStream pipe = null;

	private string pipeName;

	private readonly object syncRoot = new object();

	public PipeClient(string pipeName)
	{
		this.pipeName = pipeName;
	}

	/// <summary>
	/// Compare-and-swap loop that combines onto a snapshot and retries if another thread replaced
	/// the delegate meanwhile, so concurrent adds are not lost.
	/// </summary>
	public void AddHandler(MessageHandler messageDelegate)
	{
		MessageHandler current = messageReceived;
		MessageHandler previous;
		do
		{
			previous = current;
			MessageHandler value = (MessageHandler)Delegate.Combine(previous, messageDelegate);
			current = Interlocked.CompareExchange(ref messageReceived, value, previous);
		}
		while ((object)current != previous);
	}

	/// <summary>
	/// Same retry loop as AddHandler; removing the last handler leaves the field null.
	/// </summary>
	public void RemoveHandler(MessageHandler messageDelegate)
	{
		MessageHandler current = messageReceived;
		MessageHandler previous;
		do
		{
			previous = current;
			MessageHandler value = (MessageHandler)Delegate.Remove(previous, messageDelegate);
			current = Interlocked.CompareExchange(ref messageReceived, value, previous);
		}
		while ((object)current != previous);
	}

	public void Connect()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			// Returning early on a live connection keeps repeated Connect calls from starting a
			// second receive thread.
			if (pipe != null && pipe.IsConnected)
			{
				return;
			}
			if (pipe == null)
			{
				pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
			}
			if (!pipe.IsConnected)
			{
				try
				{
					// Waits up to 5000 ms; on failure the stream is discarded, so the next Connect
					// builds a fresh one.
					pipe.Connect(5000);
				}
				catch
				{
					ClosePipe();
					throw new Exception("Could not connect to pipe");
				}
			}
			new Thread((ThreadStart)ReceiveLoop)
			{
				// A background thread does not keep the process alive at exit.
				IsBackground = true
			}.Start();
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void SendMessage(Message messageId)
	{
		Packet packet = new Packet();
		PacketHeader2 header = default(PacketHeader2);
		header.MessageId = messageId;
		header.PayloadLength = 0;
		packet.Header = header;
		WritePacket(packet);
	}

	public void SendWithPayload<T>(Message messageId, T payload)
	{
		Packet packet = new Packet();
		PacketHeader2 header = default(PacketHeader2);
		header.MessageId = messageId;
		header.PayloadLength = 0;
		packet.Header = header;
		// With a null payload only the header is sent, with length 0, as in SendMessage.
		if (payload != null)
		{
			packet.Payload = ObjectSerializer.Serialize(payload, false);
			// The length is set after serializing so that the header matches the payload byte
			// count.
			packet.Header.PayloadLength = packet.Payload.Length;
		}
		WritePacket(packet);
	}

	private void WritePacket(Packet msg)
	{
		byte[] array = PacketCodec.BuildPacket(msg);
		try
		{
			pipe.Write(array, 0, array.Length);
			pipe.Flush();
		}
		catch
		{
			// Any write failure, including a null pipe before Connect, becomes a generic exception
			// naming the message id, and the inner exception is dropped.
			throw new Exception("Could not send message: " + msg.Header.MessageId);
		}
	}

	private void ClosePipe()
	{
		pipe.Close();
		pipe.Dispose();
		pipe = null;
	}

	public void Dispose()
	{
		// ClosePipe nulls the field, so a second Dispose call does nothing.
		if (pipe != null)
		{
			ClosePipe();
		}
	}
}
