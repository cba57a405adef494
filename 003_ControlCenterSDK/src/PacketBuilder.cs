using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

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
