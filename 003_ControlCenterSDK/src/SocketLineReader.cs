using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

internal sealed class SocketLineReader
{
	private readonly ManualResetEvent received = new ManualResetEvent(initialState: false);

	private readonly Socket socket;

	private bool receiving;

	private readonly byte[] receiveBuffer;

	private bool failed;

	private string pending = string.Empty;

	public SocketLineReader(Socket source)
	{
		socket = source;
		socket.ReceiveTimeout = 1000;
		receiveBuffer = new byte[10000];
	}

	public void SendFormat(string format, object[] args)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(string.Format(format, args) + StringDecoder.DecodeString(1400903304));
		socket.Send(bytes);
	}

	public void SendEmptyLine()
	{
		SendFormat(string.Empty, Array.Empty<object>());
	}

	public void DiscardPending()
	{
		byte[] array = new byte[1];
		while (socket.Available > 0)
		{
			socket.Receive(array);
		}
		pending = string.Empty;
	}

	private void OnReceive(IAsyncResult asyncResult)
	{
		if (!receiving)
		{
			return;
		}
		try
		{
			int count = socket.EndReceive(asyncResult);
			receiving = false;
			if (count == 0)
			{
				failed = true;
				return;
			}
			pending += Encoding.ASCII.GetString(receiveBuffer, 0, count);
		}
		catch
		{
			failed = true;
		}
		finally
		{
			received.Set();
		}
	}

	private string TryTakeLine()
	{
		int num = pending.IndexOf(StringDecoder.DecodeString(1400903304));
		if (num == -1)
		{
			return null;
		}
		string result = pending.Substring(0, num);
		pending = pending.Substring(num + 2);
		return result;
	}

	public string ReadLine()
	{
		int tickCount = Environment.TickCount;
		string result;
		while (true)
		{
			result = TryTakeLine();
			if (result != null)
			{
				break;
			}
			if (!socket.Connected)
			{
				throw new SocketException();
			}
			if (Environment.TickCount - tickCount > 10000)
			{
				return null;
			}
			if (!receiving)
			{
				receiving = true;
				socket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, OnReceive, null);
			}
			bool flag = received.WaitOne(2500, exitContext: false);
			if (failed)
			{
				throw new SocketException();
			}
			received.Reset();
			if (!flag)
			{
				return null;
			}
		}
		return result;
	}
}
