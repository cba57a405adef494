using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed partial class NatDetector
{
	private ResultHandler resultHandlers;

	private StatusHandler statusHandlers;

	private Socket socket;

	private Thread worker;

	private byte[] receiveBuffer;

	private int transactionId;

	private string[] localAddresses;

	private IAsyncResult pendingReceive;

	private int[] candidatePorts;

	private string[] serverAddresses;

	private bool stopped;

	private ProbeReply previousReply;

	private ProbeReply lastReply;

	private bool replyReceived;

	private bool receiveFailed;

	public static string PrimaryServer = LocalizationResources.AppResources.NTServer1;

	public static string SecondaryServer = LocalizationResources.AppResources.NTServer2;

	private static object portLock = new object();

	private static int[] mappedPorts = new int[3];

	private static int mappedPortCount = 0;

	public void AddResultHandler(ResultHandler handler)
	{
		ResultHandler current = resultHandlers;
		while (true)
		{
			ResultHandler original = current;
			ResultHandler combined = (ResultHandler)Delegate.Combine((Delegate)original, (Delegate)handler);
			current = Interlocked.CompareExchange(ref resultHandlers, combined, original);
			if (current != original)
			{
				continue;
			}
			break;
		}
	}

	public void RemoveResultHandler(ResultHandler handler)
	{
		ResultHandler current = resultHandlers;
		while (true)
		{
			ResultHandler original = current;
			ResultHandler remaining = (ResultHandler)Delegate.Remove((Delegate)original, (Delegate)handler);
			current = Interlocked.CompareExchange(ref resultHandlers, remaining, original);
			if (current != original)
			{
				continue;
			}
			break;
		}
	}

	public void AddStatusHandler(StatusHandler handler)
	{
		StatusHandler current = statusHandlers;
		while (true)
		{
			StatusHandler original = current;
			StatusHandler combined = (StatusHandler)Delegate.Combine((Delegate)original, (Delegate)handler);
			current = Interlocked.CompareExchange(ref statusHandlers, combined, original);
			if (current != original)
			{
				continue;
			}
			break;
		}
	}

	public void RemoveStatusHandler(StatusHandler handler)
	{
		StatusHandler current = statusHandlers;
		while (true)
		{
			StatusHandler original = current;
			StatusHandler remaining = (StatusHandler)Delegate.Remove((Delegate)original, (Delegate)handler);
			current = Interlocked.CompareExchange(ref statusHandlers, remaining, original);
			if (current != original)
			{
				continue;
			}
			break;
		}
	}

	public static int GetMappedPort()
	{
		return mappedPorts[0];
	}

	public int GetTimeStamp()
	{
		DateTime now = DateTime.Now;
		int num = now.Minute * 60;
		now = DateTime.Now;
		return num + now.Second + 24000;
	}

	private void RunDetection()
	{
		if (mappedPortCount == 0)
		{
			ReportBlocked();
		}
		else
		{
			RunPrimaryTest();
		}
		CloseSocket();
	}

	private void Report(TrafficPolicy result, bool success)
	{
		if (stopped)
		{
			return;
		}
		CloseSocket();
		if (resultHandlers != null)
		{
			resultHandlers(result, success);
		}
	}

	private void RunPrimaryTest()
	{
		if (stopped)
		{
			return;
		}
		transactionId++;
		replyReceived = false;
		SendRequest(serverAddresses[0], mappedPorts[0], serverAddresses[0], mappedPorts[0]);
		if (statusHandlers != null)
		{
			statusHandlers(StringDecoder.DecodeString(1400907417));
		}
		BeginReceive();
		int timeout = 2000;
		int start = AppInfo.cds();
		while (AppInfo.cds() - start < timeout)
		{
			Thread.Sleep(20);
			if (stopped)
			{
				return;
			}
			if (replyReceived)
			{
				previousReply = lastReply;
				if (mappedPortCount < 3)
				{
					TrafficPolicy result = new TrafficPolicy();
					try
					{
						result.Label = lastReply.fmu;
						result.Retries = lastReply.fmv;
						result.Endpoint = ResultKind.Success;
						result.State = NatType.Symmetric;
						result.Timeout = ParsePort(socket.LocalEndPoint.ToString());
						result.Limit = mappedPorts[0];
					}
					catch
					{
						return;
					}
					Report(result, true);
					return;
				}
				string[] array = localAddresses;
				foreach (string text in array)
				{
					if (text == lastReply.fmu)
					{
						ReportOpenInternet();
						return;
					}
				}
				RunSecondaryAddressTest();
				return;
			}
			if (stopped)
			{
				return;
			}
			if (receiveFailed)
			{
				break;
			}
		}
		ReportBlocked();
	}

	private void ReportBlocked()
	{
		TrafficPolicy result = new TrafficPolicy();
		result.Endpoint = ResultKind.Success;
		result.State = NatType.Blocked;
		Report(result, true);
	}

	private void ReportOpenInternet()
	{
		if (stopped)
		{
			return;
		}
		TrafficPolicy result = new TrafficPolicy();
		result.Label = lastReply.fmu;
		result.Retries = lastReply.fmv;
		result.Endpoint = ResultKind.Success;
		result.State = NatType.OpenInternet;
		result.Timeout = ParsePort(socket.LocalEndPoint.ToString());
		result.Limit = mappedPorts[0];
		Report(result, true);
	}

	private int ParsePort(string endPoint)
	{
		return int.Parse(endPoint.ToString().Split(new char[1] { ':' })[1]);
	}

	private void RunSecondaryAddressTest()
	{
		if (stopped)
		{
			return;
		}
		transactionId++;
		replyReceived = false;
		SendRequest(serverAddresses[0], mappedPorts[0], serverAddresses[1], mappedPorts[0]);
		if (statusHandlers != null)
		{
			statusHandlers(StringDecoder.DecodeString(1400907397));
		}
		BeginReceive();
		int timeout = 2000;
		int start = AppInfo.cds();
		while (AppInfo.cds() - start < timeout)
		{
			Thread.Sleep(20);
			if (stopped)
			{
				return;
			}
			if (replyReceived)
			{
				try
				{
					TrafficPolicy result = new TrafficPolicy();
					result.Label = lastReply.fmu;
					result.Retries = lastReply.fmv;
					result.Endpoint = ResultKind.Success;
					result.State = NatType.FullCone;
					result.Timeout = ParsePort(socket.LocalEndPoint.ToString());
					result.Limit = mappedPorts[0];
					Report(result, true);
				}
				catch
				{
				}
				return;
			}
			if (stopped)
			{
				return;
			}
			if (receiveFailed)
			{
				Fail(1);
				return;
			}
		}
		RunSecondaryServerTest();
	}

	private void RunSecondaryServerTest()
	{
		if (stopped)
		{
			return;
		}
		transactionId++;
		replyReceived = false;
		if (statusHandlers != null)
		{
			statusHandlers(StringDecoder.DecodeString(1400907505));
		}
		SendRequest(serverAddresses[1], mappedPorts[0], serverAddresses[1], mappedPorts[0]);
		if (stopped)
		{
			return;
		}
		BeginReceive();
		int timeout = 2000;
		int start = AppInfo.cds();
		while (AppInfo.cds() - start < timeout)
		{
			Thread.Sleep(20);
			if (stopped)
			{
				return;
			}
			if (replyReceived)
			{
				if (lastReply.fmu != previousReply.fmu || lastReply.fmv != previousReply.fmv)
				{
					TrafficPolicy result = new TrafficPolicy();
					result.Label = lastReply.fmu;
					result.Retries = lastReply.fmv;
					result.Endpoint = ResultKind.Success;
					result.State = NatType.Symmetric;
					result.Timeout = ParsePort(socket.LocalEndPoint.ToString());
					result.Limit = mappedPorts[0];
					Report(result, true);
				}
				else
				{
					RunChangedPortTest();
				}
				return;
			}
			if (stopped)
			{
				return;
			}
			if (receiveFailed)
			{
				break;
			}
		}
		Fail(2);
	}

	private void RunChangedPortTest()
	{
		if (stopped)
		{
			return;
		}
		transactionId++;
		replyReceived = false;
		SendRequest(serverAddresses[1], mappedPorts[1], serverAddresses[1], mappedPorts[0]);
		if (stopped)
		{
			return;
		}
		BeginReceive();
		int timeout = 2000;
		int start = AppInfo.cds();
		while (AppInfo.cds() - start < timeout)
		{
			Thread.Sleep(20);
			if (stopped)
			{
				return;
			}
			if (replyReceived)
			{
				TrafficPolicy result = new TrafficPolicy();
				result.Label = lastReply.fmu;
				result.Retries = lastReply.fmv;
				result.Endpoint = ResultKind.Success;
				result.State = NatType.RestrictedCone;
				result.Timeout = ParsePort(socket.LocalEndPoint.ToString());
				result.Limit = mappedPorts[0];
				Report(result, true);
				return;
			}
			if (stopped)
			{
				return;
			}
			if (receiveFailed)
			{
				Fail(3);
				return;
			}
		}
		TrafficPolicy result2 = new TrafficPolicy();
		result2.Label = previousReply.fmu;
		result2.Retries = previousReply.fmv;
		result2.Endpoint = ResultKind.Success;
		result2.State = NatType.PortRestrictedCone;
		result2.Timeout = ParsePort(socket.LocalEndPoint.ToString());
		result2.Limit = mappedPorts[0];
		Report(result2, true);
	}

	private void Fail(int step)
	{
		if (stopped)
		{
			return;
		}
		Logger.cfb(StringDecoder.DecodeString(1400907517) + step.ToString());
		TrafficPolicy result = new TrafficPolicy();
		result.State = NatType.Failed;
		Report(result, false);
		CloseSocket();
	}

	private void HandleReply(ProbeReply reply)
	{
		if (reply.fmr != transactionId)
		{
			return;
		}
		lastReply = reply;
		replyReceived = true;
	}

	private void SendRequest(string host, int port, string replyHost, int replyPort)
	{
		try
		{
			IPEndPoint target = new IPEndPoint(IPAddress.Parse(host), port);
			ProbeHeader header = default(ProbeHeader);
			header.csl = replyHost.ToString();
			header.csm = replyPort;
			header.csk = transactionId;
			byte[] body = Codec.dot((object)header);
			byte[] kind = BitConverter.GetBytes((ushort)1);
			byte[] packet = new byte[Codec.dob.Length + kind.Length + body.Length];
			Array.Copy((Array)Codec.dob, (Array)packet, Codec.dob.Length);
			Array.Copy((Array)kind, 0, (Array)packet, Codec.dob.Length, kind.Length);
			Array.Copy((Array)body, 0, (Array)packet, Codec.dob.Length + kind.Length, body.Length);
			Logger.cez(StringDecoder.DecodeString(1400907462) + host + StringDecoder.DecodeString(1400899709) + port.ToString() + StringDecoder.DecodeString(1400903296) + replyHost + StringDecoder.DecodeString(1400899709) + replyPort.ToString());
			socket.SendTo(packet, (EndPoint)target);
		}
		catch
		{
			if (!stopped)
			{
				Fail(4);
			}
		}
	}

	private void BeginReceive()
	{
		EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
		try
		{
			pendingReceive = socket.BeginReceiveFrom(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, ref remote, new AsyncCallback(anh), (object)0);
		}
		catch
		{
			if (!stopped)
			{
				Fail(5);
			}
		}
	}

	private void CloseSocket()
	{
		if (socket == null)
		{
			return;
		}
		Socket gate = socket;
		lock (gate)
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
		}
		socket = null;
	}

	public void Start()
	{
		if (statusHandlers != null)
		{
			statusHandlers(StringDecoder.DecodeString(1400907363));
		}
		CloseSocket();
		socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
		IPHostEntry hostEntry = DnsHelper.ResolveHost(Dns.GetHostName());
		int num = 0;
		IPAddress[] addressList = hostEntry.AddressList;
		foreach (IPAddress address in addressList)
		{
			if (address.AddressFamily == AddressFamily.InterNetwork)
			{
				num += 1;
			}
		}
		localAddresses = new string[num];
		num = 0;
		IPAddress[] addressList2 = hostEntry.AddressList;
		foreach (IPAddress address2 in addressList2)
		{
			if (address2.AddressFamily == AddressFamily.InterNetwork)
			{
				localAddresses[num++] = address2.ToString();
			}
		}
		try
		{
			if (AppInfo.cee(PrimaryServer))
			{
				serverAddresses[0] = PrimaryServer;
			}
			else
			{
				IPHostEntry primaryEntry = DnsHelper.ResolveHost(PrimaryServer);
				serverAddresses[0] = primaryEntry.AddressList[0].ToString();
			}
		}
		catch
		{
			StopWithMessage(StringDecoder.DecodeString(1400907357) + PrimaryServer);
		}
		try
		{
			if (AppInfo.cee(SecondaryServer))
			{
				serverAddresses[1] = SecondaryServer;
			}
			else
			{
				IPHostEntry secondaryEntry = DnsHelper.ResolveHost(SecondaryServer);
				serverAddresses[1] = secondaryEntry.AddressList[0].ToString();
			}
		}
		catch
		{
			StopWithMessage(StringDecoder.DecodeString(1400907357) + SecondaryServer);
		}
		StartPortScan();
	}

	private void StartDetectionThread()
	{
		worker = new Thread((ThreadStart)RunDetection);
		worker.IsBackground = true;
		worker.Start();
	}

	private void StartPortScan()
	{
		worker = new Thread((ThreadStart)delegate
		{
			lock (portLock)
			{
				mappedPortCount = 0;
				Logger.cez(StringDecoder.DecodeString(1400907631));
				for (int i = 0; i < candidatePorts.Length; i++)
				{
					if (stopped)
					{
						return;
					}
					replyReceived = false;
					try
					{
						SendRequest(serverAddresses[0], candidatePorts[i], serverAddresses[0], candidatePorts[i]);
					}
					catch
					{
						return;
					}
					if (stopped)
					{
						return;
					}
					BeginReceive();
					if (stopped)
					{
						return;
					}
					int timeout = 2000;
					int start = AppInfo.cds();
					while (AppInfo.cds() - start < timeout)
					{
						Thread.Sleep(20);
						if (stopped)
						{
							return;
						}
						if (replyReceived)
						{
							mappedPorts[mappedPortCount] = candidatePorts[i];
							mappedPortCount++;
							break;
						}
					}
				}
				string message = StringDecoder.DecodeString(1400907441);
				for (int j = 0; j < mappedPortCount; j++)
				{
					message = message + mappedPorts[j].ToString() + ((j == mappedPortCount - 1) ? string.Empty : StringDecoder.DecodeString(1400907408));
				}
				Logger.cez(message);
			}
			if (stopped)
			{
				return;
			}
			RunDetection();
		});
		worker.IsBackground = true;
		worker.Start();
	}

	public void Stop()
	{
		StopWithMessage(StringDecoder.DecodeString(1400906170));
	}

	public void StopWithMessage(string message)
	{
		stopped = true;
		if (statusHandlers != null)
		{
			statusHandlers(message);
		}
		CloseSocket();
	}
}
