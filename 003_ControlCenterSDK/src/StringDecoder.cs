using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class StringDecoder
{
	private sealed class ResourceReader
	{
		private Stream stream;

		private byte[] buffer;

		public ResourceReader(Stream source)
		{
			stream = source;
			buffer = new byte[4];
		}

		public Stream GetStream()
		{
			return stream;
		}

		public short ReadInt16()
		{
			FillBuffer(2);
			return (short)(buffer[0] | (buffer[1] << 8));
		}

		public int ReadInt32()
		{
			FillBuffer(4);
			return buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);
		}

		private static void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		private void FillBuffer(int count)
		{
			int num = 0;
			int num2 = 0;
			if (count == 1)
			{
				num2 = stream.ReadByte();
				if (num2 == -1)
				{
					ThrowEndOfStream();
				}
				buffer[0] = (byte)num2;
				return;
			}
			do
			{
				num2 = stream.Read(buffer, num, count - num);
				if (num2 == 0)
				{
					ThrowEndOfStream();
				}
				num += num2;
			}
			while (num < count);
		}

		public void Close()
		{
			Stream source = stream;
			stream = null;
			source?.Close();
			buffer = null;
		}

		public byte[] ReadBytes(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			byte[] array = new byte[count];
			int num = 0;
			do
			{
				int num2 = stream.Read(array, num, count);
				if (num2 == 0)
				{
					break;
				}
				num += num2;
				count -= num2;
			}
			while (count > 0);
			if (num != array.Length)
			{
				byte[] array2 = new byte[num];
				Buffer.BlockCopy(array, 0, array2, 0, num);
				array = array2;
			}
			return array;
		}
	}

	private static ReaderFlags flags;

	private static short fixedKeyLength;

	private static int keySeed;

	private static ConcurrentDictionary<int, string> cache;

	private static byte[] publicKeyToken;

	private static byte[] sharedKey;

	private static int mode;

	private static int entropySeed;

	private static ResourceReader reader;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringDecoder()
	{
		int seed = -247048521;
		int mix = -2095053312 ^ seed;
		cache = new ConcurrentDictionary<int, string>();
		flags = (ReaderFlags)16 | flags;
		entropySeed += -~-~~-(-~~(-397035256 + seed + mix));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string DecodeString(int id)
	{
		if (cache.TryGetValue(id, out string value))
		{
			return value;
		}
		return Decode(id, true);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string Decode(int id, bool cacheResult)
	{
		int seed = 2067279643;
		int mix = seed + 697550627;
		string result = null;
		bool checkCache = false;
		while (true)
		{
			if (checkCache && cache.TryGetValue(id, out result))
			{
				return result;
			}
			checkCache = true;
			int keyValue;
			int length;
			int header;
			int currentMode;
			int modeCheck;
			int asciiMarker;
			byte[] key;
			byte[] data;
			byte[] token;
			lock (cache)
			{
				if (reader != null)
				{
					keyValue = keySeed;
				}
				else
				{
					Assembly assembly = Assembly.GetExecutingAssembly();
					mode = mode | -695940257 - seed + mix;
					StringBuilder nameBuilder = new StringBuilder();
					int chars = 1986092780 + seed ^ mix;
					nameBuilder.Append((char)(byte)(chars >> 24)).Append((char)(byte)chars).Append((char)(byte)(chars >> 8))
						.Append((char)(byte)(chars >> 16));
					chars = (seed ^ -929532927) + mix;
					nameBuilder.Append((char)(byte)chars).Append((char)(byte)(chars >> 16)).Append((char)(byte)(chars >> 8))
						.Append((char)(byte)(chars >> 24));
					chars = 1119992690 - seed ^ mix;
					nameBuilder.Append((char)(byte)(chars >> 8)).Append((char)(byte)(chars >> 16)).Append((char)(byte)chars)
						.Append((char)(byte)(chars >> 24));
					chars = (seed ^ 537676565) + mix;
					nameBuilder.Append((char)(byte)(chars >> 8)).Append((char)(byte)chars);
					Stream manifestResourceStream = assembly.GetManifestResourceStream(nameBuilder.ToString());
					reader = new ResourceReader(manifestResourceStream);
					short sharedLength = (short)(reader.ReadInt16() ^ (short)(-~-~-~-~~-~(537156461 - seed - mix)));
					if (sharedLength != 0)
					{
						sharedKey = reader.ReadBytes(sharedLength);
					}
					else
					{
						fixedKeyLength = (short)(reader.ReadInt16() ^ (short)(-~~-(-~-~-~~(-537136899 + seed ^ mix))));
					}
					AssemblyName assemblyName = GetAssemblyName(assembly);
					publicKeyToken = GetPublicKeyToken(assemblyName);
					keyValue = entropySeed;
					entropySeed = 0;
					keyValue ^= -389752243 - seed + mix;
					long ticks = Clock.bzu();
					keyValue ^= (int)(uint)ticks;
					keyValue ^= (-1419416582 ^ seed) - mix;
					int scrambled = -200106926 - seed ^ mix ^ keyValue;
					int accumulator = scrambled * (-537137324 + seed + mix) % (seed ^ -564882232 ^ mix);
					int step = seed + -537142500 + mix;
					IValueProvider<int> values = ((ISequenceSource<int>)new sc.IntRange(seed ^ 537667291 | mix) { dzm = accumulator }).GetEnumerator();
					try
					{
						while (values.bvq())
						{
							int value = values.GetValue();
							accumulator ^= value - step;
							step -= 3 + accumulator >> 8;
						}
					}
					finally
					{
						if (values != null)
						{
							values.efn();
						}
					}
					keyValue ^= ~-(-~~-(-~~-~(seed + 1586321093 + mix)));
					keyValue += accumulator;
					keySeed = keyValue;
					mode = mode & (-806102357 ^ seed) - mix ^ -697543839 - seed + mix;
					if (((int)flags & ~-(-~~-~-~-~(-537142601 + seed ^ mix))) == 0)
					{
						mode = (seed ^ -537620765) - mix;
					}
				}
				if (mode == -697506665 - seed + mix)
				{
					char[] array2 = new char[3]
					{
						(char)((-537667187 ^ seed) - mix),
						'0',
						(char)(seed + 697550667 ^ mix)
					};
					return new string(array2);
				}
				int position = id ^ (-1741661897 ^ seed) - mix ^ keyValue;
				position ^= 266580023 - seed + mix;
				reader.GetStream().Position = position;
				if (sharedKey != null)
				{
					key = sharedKey;
				}
				else
				{
					short keyLength = ((fixedKeyLength == -1) ? ((short)(reader.ReadInt16() ^ 697543070 + seed - mix ^ position)) : fixedKeyLength);
					if (keyLength != 0)
					{
						key = reader.ReadBytes(keyLength);
						for (int i = 0; i != key.Length; i++)
						{
							key[i] ^= (byte)(keySeed >> ((i & 3) << 3));
						}
					}
					else
					{
						key = null;
					}
				}
				length = reader.ReadInt32() ^ position ^ -~~-(-~-~~(694097934 - seed ^ mix)) ^ keyValue;
				if (length == (seed + -537142619 | mix))
				{
					byte[] redirect = reader.ReadBytes(4);
					id = -854505947 - seed ^ mix ^ keyValue;
					id = (redirect[2] | (redirect[3] << 16) | (redirect[0] << 8) | (redirect[1] << 24)) ^ -id;
					continue;
				}
				currentMode = mode;
				asciiMarker = seed + -535534803 + mix;
				modeCheck = currentMode - 12;
				header = length;
				length &= 644626652 - seed ^ mix;
				data = reader.ReadBytes(length);
				token = publicKeyToken;
			}
			bool isAscii = (header & -1449933021 + seed - mix) != 0;
			bool isCompressed = (header & (271705 - seed ^ mix)) != 0;
			bool skipCache = (header & (-536074535 ^ seed) + mix) != 0;
			byte keyByte = key[1];
			int dataLength = data.Length;
			byte previous = (byte)(dataLength + 11 ^ keyByte + 7);
			uint state = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
			ushort pad = 0;
			for (int j = 0; j < dataLength; j++)
			{
				if ((j & 1) == 0)
				{
					state = state * (uint)(seed + 697337512 ^ mix) + (uint)((seed ^ 543328158) + mix);
					pad = (ushort)(state >> 16);
				}
				byte padByte = (byte)pad;
				pad >>= 8;
				byte current = data[j];
				data[j] = (byte)(keyByte ^ current ^ previous + 3 ^ padByte);
				previous = current;
			}
			if (token != null != !(asciiMarker == currentMode))
			{
				for (int k = 0; k < length; k++)
				{
					byte tokenByte = token[7 & k];
					tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
					data[k] = (byte)(data[k] ^ tokenByte);
				}
			}
			int textLength;
			byte[] text;
			if (!isCompressed)
			{
				textLength = length;
				text = data;
			}
			else
			{
				textLength = data[2] | (data[0] << 16) | (data[3] << 8) | (data[1] << 24);
				text = new byte[textLength];
				Decompress(data, 4, text);
			}
			if (isAscii && modeCheck == asciiMarker - 12)
			{
				char[] chars = new char[textLength];
				for (int m = 0; m < textLength; m++)
				{
					chars[m] = (char)text[m];
				}
				result = new string(chars);
			}
			else
			{
				result = Encoding.Unicode.GetString(text, 0, text.Length);
			}
			modeCheck += 537142744 - seed - mix + (modeCheck & 3) << 5;
			if (modeCheck != asciiMarker - 12 + ((seed ^ -537667238 ^ mix) + (asciiMarker - 12 & 3) << 5))
			{
				int number = length + id ^ 538079185 - seed - mix ^ modeCheck & (seed + 697549848 ^ mix);
				int formatCode = (537666817 ^ seed) + mix;
				result = number.ToString(new string((char)(byte)formatCode, 1));
			}
			if (!skipCache & cacheResult)
			{
				result = string.Intern(result);
				cache[id] = result;
				if (cache.Count == seed + 697552140 - mix)
				{
					lock (cache)
					{
						if (reader != null)
						{
							reader.Close();
							reader = null;
							sharedKey = null;
							publicKeyToken = null;
						}
					}
				}
			}
			return result;
		}
	}

	private static AssemblyName GetAssemblyName(Assembly assembly)
	{
		AssemblyName result;
		try
		{
			result = assembly.GetName();
		}
		catch
		{
			result = new AssemblyName(assembly.FullName);
		}
		return result;
	}

	private static byte[] GetPublicKeyToken(AssemblyName assemblyName)
	{
		byte[] array = assemblyName.GetPublicKeyToken();
		if (array != null && array.Length == 0)
		{
			array = null;
		}
		return array;
	}

	private static void Decompress(byte[] input, int inputPosition, byte[] output)
	{
		int outputPosition = 0;
		int flagBits = 0;
		int mask = 128;
		int outputLength = output.Length;
		while (outputPosition < outputLength)
		{
			if ((mask <<= 1) == 256)
			{
				mask = 1;
				flagBits = input[inputPosition++];
			}
			if ((flagBits & mask) != 0)
			{
				int count = (input[inputPosition] >> 2) + 3;
				int distance = ((input[inputPosition] << 8) | input[inputPosition + 1]) & 1023;
				inputPosition += 2;
				int from = outputPosition - distance;
				if (from < 0)
				{
					return;
				}
				while (--count >= 0 && outputPosition < outputLength)
				{
					output[outputPosition++] = output[from++];
				}
			}
			else
			{
				output[outputPosition++] = input[inputPosition++];
			}
		}
	}
}
