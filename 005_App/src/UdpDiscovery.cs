/*
 * Sends a 12-byte probe from a bound local UDP port to a remote endpoint and echoes the probe back
 * once a datagram from that exact endpoint carrying matching bytes arrives. StartDiscovery drives
 * the sequence: SendProbe opens the socket and posts one receive, OnReceive checks and answers it,
 * and an optional background thread reports a timeout while lastSeenTick ages. ShutdownSocket ends
 * both the socket and that thread.
 */
using System;
using System.Net;
using System.Net.Sockets;

internal sealed class UdpDiscovery : IDisposable
{
	private ProbeResult localEndpoint;

	private ProbeResult remoteEndpoint;

	public bool isSearching;

	public zx timeoutCallback;

	private Device device;

	private System.Threading.Thread watchThread;

	private bool stopRequested;

	/// <summary>
	/// Static and taken once from Environment.TickCount, so every instance in the process stamps
	/// the same four bytes into its probe.
	/// </summary>
	public static int sessionId = Environment.TickCount;

	private byte[] packet;

	private byte[] receiveBuffer;

	private Socket socket;

	private aef logHandler;

	public static readonly byte[] magicBytes = new byte[8];

	public int lastSeenTick;

	private bool disposed;

	public UdpDiscovery(Device device, ProbeResult localEndpoint, ProbeResult remoteEndpoint)
	{
		this.localEndpoint = localEndpoint;
		this.remoteEndpoint = remoteEndpoint;
		this.device = device;
		InitializePacket();
	}

	public byte[] GetPacket()
	{
		return packet;
	}

	public void AddLogHandler(aef handler)
	{
		aef aef = logHandler;
		aef aef2;
		do
		{
			aef2 = aef;
			aef value = (aef)Delegate.Combine(aef2, handler);
			aef = System.Threading.Interlocked.CompareExchange(ref logHandler, value, aef2);
		}
		while ((object)aef != aef2);
	}

	public void RemoveLogHandler(aef handler)
	{
		aef aef = logHandler;
		aef aef2;
		do
		{
			aef2 = aef;
			aef value = (aef)Delegate.Remove(aef2, handler);
			aef = System.Threading.Interlocked.CompareExchange(ref logHandler, value, aef2);
		}
		while ((object)aef != aef2);
	}

	public void ShutdownSocket(bool disposing)
	{
		if (!disposed)
		{
			if (disposing)
			{
				if (socket != null)
				{
					try
					{
						if (socket.Connected)
						{
							socket.Shutdown(SocketShutdown.Both);
						}
					}
					catch
					{
					}
					try
					{
						socket.Close();
					}
					catch
					{
					}
					socket = null;
				}
				// Ends the WatchTimeout loop within one 100 ms sleep.
				stopRequested = true;
			}
		}
		disposed = true;
	}

	public void Dispose()
	{
		ShutdownSocket(true);
		GC.SuppressFinalize(this);
	}

	public byte[] StartDiscovery(bool watchTimeout)
	{
		isSearching = false;
		SendProbe(remoteEndpoint.eqv, remoteEndpoint.eqw, localEndpoint.eqx);
		System.Threading.Thread.Sleep(100);
		lastSeenTick = AddressMatcher.auo();
		if (watchTimeout)
		{
			watchThread = new System.Threading.Thread(WatchTimeout);
			watchThread.IsBackground = true;
			watchThread.Start();
		}
		return packet;
	}

	public byte[] InitializePacket()
	{
		// Layout: bytes 0 to 7 are magicBytes and bytes 8 to 11 are sessionId in the machine's
		// byte order; for sessionId 123456 on a little-endian machine the tail is 40 E2 01 00.
		packet = new byte[12];
		Buffer.BlockCopy(magicBytes, 0, packet, 0, 8);
		Buffer.BlockCopy(BitConverter.GetBytes(sessionId), 0, packet, 8, 4);
		return packet;
	}

	private void WatchTimeout()
	{
		while (!stopRequested)
		{
			// lastSeenTick is public and is set in this class only by StartDiscovery; once more
			// than 3500 units pass, the callback fires again on every 100 ms pass until
			// stopRequested is set.
			if (AddressMatcher.auo() - lastSeenTick > 3500 && timeoutCallback != null)
			{
				timeoutCallback(localEndpoint, remoteEndpoint, false);
			}
			System.Threading.Thread.Sleep(100);
		}
	}

	private void OnReceive(IAsyncResult result)
	{
		try
		{
			if (socket == null)
			{
				return;
			}
			EndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
			int num = socket.EndReceiveFrom(result, ref remoteEP);
			// Compares text forms, so eqv must be written exactly as IPEndPoint.ToString prints
			// the address.
			if (remoteEP.ToString() == remoteEndpoint.eqv + StringResolver.fgm(1213829272) + remoteEndpoint.eqw)
			{
				// Only a datagram exactly as long as the packet that AddressMatcher.aut accepts
				// against it is answered with the same packet.
				if (num == packet.Length && AddressMatcher.aut(packet, receiveBuffer, packet.Length))
				{
					if (logHandler != null)
					{
						logHandler(StringResolver.fgm(1213795480) + remoteEP);
					}
					EndPoint remoteEP2 = new IPEndPoint(IPAddress.Parse(remoteEndpoint.eqv), remoteEndpoint.eqw);
					socket.SendTo(packet, remoteEP2);
				}
				else if (logHandler != null)
				{
					logHandler(StringResolver.fgm(1213795517) + remoteEP);
				}
			}
			else if (logHandler != null)
			{
				logHandler(StringResolver.fgm(1213795535) + remoteEP);
			}
		}
		catch (ObjectDisposedException)
		{
		}
		catch (SocketException)
		{
		}
		catch (NullReferenceException)
		{
		}
	}

	private void SendProbe(string address, int port, int localPort)
	{
		// Any previous socket is closed first so the local port can be bound again.
		if (socket != null)
		{
			try
			{
				if (socket.Connected)
				{
					socket.Shutdown(SocketShutdown.Both);
				}
			}
			catch
			{
			}
			try
			{
				socket.Close();
			}
			catch
			{
			}
			socket = null;
		}
		try
		{
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			EndPoint localEP = new IPEndPoint(IPAddress.Any, localPort);
			socket.Bind(localEP);
			IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(address), port);
			socket.SendTo(packet, remoteEP);
			// 66000 bytes exceeds the largest UDP payload, so no datagram is truncated; a single
			// receive is posted, and OnReceive posts no further one.
			receiveBuffer = new byte[66000];
			EndPoint remoteEP2 = new IPEndPoint(IPAddress.Parse(address), port);
			socket.BeginReceiveFrom(receiveBuffer, 0, 66000, SocketFlags.None, ref remoteEP2, OnReceive, null);
		}
		catch
		{
		}
	}
}
