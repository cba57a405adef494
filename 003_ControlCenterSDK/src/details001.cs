using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal struct AesGcmNative
{
	private struct NativeMethods
	{
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateAes256GcmEncryptor")]
		public static extern IntPtr CreateAes256GcmEncryptor();

		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CloseAes256GcmEncryptor")]
		public static extern void CloseAes256GcmEncryptor(IntPtr encryptor);

		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetAes256GcmKey")]
		public static extern void SetAes256GcmKey(IntPtr encryptor, IntPtr key, int offset, int length);

		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetAes256GcmIV")]
		public static extern void SetAes256GcmIV(IntPtr encryptor, IntPtr iv, int offset, int length);

		[return: MarshalAs(UnmanagedType.I1)]
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Aes256GcmEncrypt")]
		public static extern bool Aes256GcmEncrypt(IntPtr encryptor, IntPtr input, int inputOffset, int inputLength, IntPtr output, int outputOffset, out int outputLength, IntPtr tag, int tagOffset, int tagLength);

		[return: MarshalAs(UnmanagedType.I1)]
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Aes256GcmEncrypt2")]
		public static extern bool Aes256GcmEncrypt2(IntPtr encryptor, IntPtr input, int inputOffset, int inputLength, IntPtr output, int outputOffset, out int outputLength);

		[return: MarshalAs(UnmanagedType.I1)]
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Aes256GcmDecrypt")]
		public static extern bool Aes256GcmDecrypt(IntPtr encryptor, IntPtr input, int inputOffset, int inputLength, IntPtr output, int outputOffset, out int outputLength, IntPtr tag, int tagOffset, int tagLength);

		[return: MarshalAs(UnmanagedType.I1)]
		[DllImport("ControlCenter0.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Aes256GcmDecrypt2")]
		public static extern bool Aes256GcmDecrypt2(IntPtr encryptor, IntPtr input, int inputOffset, int inputLength, IntPtr output, int outputOffset, out int outputLength);
	}

	public static IntPtr CreateEncryptor()
	{
		return NativeMethods.CreateAes256GcmEncryptor();
	}

	public static void CloseEncryptor(IntPtr handle)
	{
		NativeMethods.CloseAes256GcmEncryptor(handle);
	}

	public static void SetKey(IntPtr handle, byte[] key, int offset, int length)
	{
		IntPtr native = CopyToNative(key, offset, length);
		NativeMethods.SetAes256GcmKey(handle, native, 0, length);
		FreeNative(native);
	}

	public static void SetIv(IntPtr handle, byte[] iv, int offset, int length)
	{
		IntPtr native = CopyToNative(iv, offset, length);
		NativeMethods.SetAes256GcmIV(handle, native, 0, length);
		FreeNative(native);
	}

	public static bool Encrypt(IntPtr handle, byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, ref byte[] tag, int tagOffset, int tagLength)
	{
		IntPtr nativeInput = CopyToNative(input, inputOffset, inputLength);
		IntPtr nativeOutput = CopyToNative(output, outputOffset, inputLength);
		IntPtr nativeTag = CopyToNative(tag, tagOffset, tagLength);
		bool result = NativeMethods.Aes256GcmEncrypt(handle, nativeInput, 0, inputLength, nativeOutput, 0, out outputLength, nativeTag, 0, tagLength);
		if (result)
		{
			CopyFromNative(nativeOutput, ref output, outputOffset, outputLength);
			CopyFromNative(nativeTag, ref tag, tagOffset, tagLength);
		}
		FreeNative(nativeInput);
		FreeNative(nativeOutput);
		FreeNative(nativeTag);
		return result;
	}

	public static bool Decrypt(IntPtr handle, byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, byte[] tag, int tagOffset, int tagLength)
	{
		IntPtr nativeInput = CopyToNative(input, inputOffset, inputLength);
		IntPtr nativeOutput = CopyToNative(output, outputOffset, inputLength);
		IntPtr nativeTag = CopyToNative(tag, tagOffset, tagLength);
		bool result = NativeMethods.Aes256GcmDecrypt(handle, nativeInput, 0, inputLength, nativeOutput, 0, out outputLength, nativeTag, 0, tagLength);
		if (result)
		{
			CopyFromNative(nativeOutput, ref output, outputOffset, outputLength);
		}
		FreeNative(nativeInput);
		FreeNative(nativeOutput);
		FreeNative(nativeTag);
		return result;
	}

	private static void CopyFromNative(IntPtr source, ref byte[] destination, int offset, int length)
	{
		Marshal.Copy(source, destination, offset, length);
	}

	private static IntPtr CopyToNative(byte[] source, int offset, int length)
	{
		IntPtr intPtr = Marshal.AllocHGlobal(length);
		Marshal.Copy(source, offset, intPtr, length);
		return intPtr;
	}

	private static void FreeNative(IntPtr memory)
	{
		Marshal.FreeHGlobal(memory);
	}
}
internal static class PacketBuilder
{
	public static int HeaderLength = 11;

	public static byte[] BuildPacket(CommandEnvelope envelope)
	{
		byte[] array = new byte[envelope.fnt.ftx + HeaderLength];
		byte[] array2 = Serializer.Serialize((object)envelope.fnt, false);
		Buffer.BlockCopy((Array)array2, 0, (Array)array, 0, array2.Length);
		if (envelope.fnt.ftx > 0)
		{
			Buffer.BlockCopy((Array)envelope.fnu, 0, (Array)array, array2.Length, envelope.fnt.ftx);
		}
		return array;
	}

	public static byte[] StructToBytes<T>(T value) where T : struct
	{
		T val = value;
		return Serializer.Serialize((object)val, false);
	}
}
internal sealed class SessionMessage
{
	public SessionRecord2 Session;

	public byte[] Payload;

	public SessionMessage()
	{
		this.Session = default(SessionRecord2);
		this.Session.ent = 636490665;
	}

	public SessionMessage(SessionMessage source)
	{
		this.Session = default(SessionRecord2);
		if (source.Session.enu != null)
		{
			this.Session.enu = new byte[source.Session.enu.Length];
			Array.Copy((Array)source.Session.enu, (Array)this.Session.enu, source.Session.enu.Length);
		}
		if (source.Session.env != null)
		{
			this.Session.env = new byte[source.Session.env.Length];
			Array.Copy((Array)source.Session.env, (Array)this.Session.env, source.Session.env.Length);
		}
		this.Session.enz = source.Session.enz;
		this.Session.eny = source.Session.eny;
		this.Session.enw = source.Session.enw;
		this.Session.enx = source.Session.enx;
		this.Session.ent = 636490665;
		if (source.Session.enz > 0)
		{
			this.Payload = new byte[source.Session.enz];
			Array.Copy((Array)source.Payload, (Array)this.Payload, source.Session.enz);
			return;
		}
		this.Payload = null;
	}

	public SessionMessage(MessageType type, byte[] payload)
	{
		this.Payload = payload;
		this.Session = default(SessionRecord2);
		this.Session.eny = type;
		this.Session.ent = 636490665;
		this.Session.enz = ((this.Payload != null) ? this.Payload.Length : 0);
	}

	public SessionMessage(byte[] first, byte[] second, MessageType type, byte[] payload)
	{
		this.Payload = payload;
		this.Session = default(SessionRecord2);
		this.Session.enu = first;
		this.Session.env = second;
		this.Session.eny = type;
		this.Session.ent = 636490665;
		this.Session.enz = ((this.Payload != null) ? this.Payload.Length : 0);
		this.Session.enw = 1;
		this.Session.enx = 1;
	}
}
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
internal sealed class AesGcmCipher : IDisposable
{
	private IntPtr handle;

	private volatile bool disposed;

	public AesGcmCipher()
	{
		handle = AesGcmNative.CreateEncryptor();
		if (handle == IntPtr.Zero)
		{
			throw new NativeException(StringDecoder.DecodeString(1400902857));
		}
	}

	public void SetKey(byte[] key, int offset, int length)
	{
		AesGcmNative.SetKey(handle, key, offset, length);
	}

	public void SetIv(byte[] iv, int offset, int length)
	{
		AesGcmNative.SetIv(handle, iv, offset, length);
	}

	public bool Encrypt(byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, ref byte[] tag, int tagOffset, int tagLength)
	{
		return AesGcmNative.Encrypt(handle, input, inputOffset, inputLength, ref output, outputOffset, out outputLength, ref tag, tagOffset, tagLength);
	}

	public bool Decrypt(byte[] input, int inputOffset, int inputLength, ref byte[] output, int outputOffset, out int outputLength, byte[] tag, int tagOffset, int tagLength)
	{
		return AesGcmNative.Decrypt(handle, input, inputOffset, inputLength, ref output, outputOffset, out outputLength, tag, tagOffset, tagLength);
	}

	private void Dispose(bool disposing)
	{
		if (!disposed)
		{
			disposed = true;
			if (handle != IntPtr.Zero)
			{
				AesGcmNative.CloseEncryptor(handle);
			}
			handle = IntPtr.Zero;
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize((object)this);
	}
}
internal sealed class StateTransitions : StateBase
{
	public override void ToStartState()
	{
		base.dln.CurrentState = new ClosedState(base.dln);
	}

	public override void ToWaitState()
	{
		base.dln.CurrentState = new StateHandler(base.dln);
	}

	public override void ToErrorState()
	{
		base.dln.StartVirtualPortSetup();
		base.dln.CurrentState = new ProtocolStateContext(base.dln);
	}

	public override void ToRestartState()
	{
		base.dln.CurrentState = new ClosedState(base.dln);
	}
}
internal sealed class LabeledValue
{
	private string label;

	private DataFlowMode source;

	public LabeledValue(string label, DataFlowMode source)
	{
		this.label = label;
		this.source = source;
	}

	public string GetLabel()
	{
		return label;
	}

	public DataFlowMode GetSource()
	{
		return source;
	}

	public override string ToString()
	{
		return label;
	}
}
internal sealed class TimeWithOffset : IComparable, IEquatable<TimeWithOffset>
{
	public DateTime Moment;

	public TimeSpan Offset;

	public TimeWithOffset(DateTime moment, TimeSpan offset)
	{
		Moment = moment;
		Offset = offset;
	}

	public TimeWithOffset(DateTimeOffset value)
	{
		Moment = value.DateTime;
		Offset = value.Offset;
	}

	public int CompareTo(object obj)
	{
		if (obj == null)
		{
			return 1;
		}
		if (!(obj is TimeWithOffset))
		{
			throw new ArgumentException(StringDecoder.DecodeString(1400907556));
		}
		TimeWithOffset other = obj as TimeWithOffset;
		if (Moment + Offset > other.Moment + other.Offset)
		{
			return 1;
		}
		if (Moment + Offset < other.Moment + other.Offset)
		{
			return -1;
		}
		return 0;
	}

	public override bool Equals(object obj)
	{
		if (obj == null || GetType() != obj.GetType())
		{
			return false;
		}
		return Equals((TimeWithOffset)obj);
	}

	public bool Equals(TimeWithOffset other)
	{
		if (other != null && Moment == other.Moment)
		{
			return Offset.Equals(other.Offset);
		}
		return false;
	}

	public override int GetHashCode()
	{
		return (-1123959798 + Moment.GetHashCode()) * -1521134295 + Offset.GetHashCode();
	}

	public static bool operator ==(TimeWithOffset left, TimeWithOffset right)
	{
		return EqualityComparer<TimeWithOffset>.Default.Equals(left, right);
	}

	public static bool operator !=(TimeWithOffset left, TimeWithOffset right)
	{
		return !(left == right);
	}

	public override string ToString()
	{
		string format = ((Offset < TimeSpan.Zero) ? StringDecoder.DecodeString(1400907637) : string.Empty) + StringDecoder.DecodeString(1400907618);
		return Moment.ToString() + StringDecoder.DecodeString(1400903296) + Offset.ToString(format);
	}
}
