using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class KeyStore
{
	private Dictionary<ChunkedMessage, ChunkedMessage> _messageIDs;

	public KeyStore()
	{
		// KeyComparer decides key equality, so a freshly built message can find an existing entry.
		_messageIDs = new Dictionary<ChunkedMessage, ChunkedMessage>(new KeyComparer());
	}

	public ChunkedMessage GetOrCreate(Guid guid, uint id)
	{
		// This instance is only a lookup key. If an equal entry exists, the stored one is
		// returned, so callers share its chunk state.
		ChunkedMessage message = new ChunkedMessage(guid, id);
		if (!_messageIDs.ContainsKey(message))
		{
			_messageIDs.Add(message, message);
		}
		return _messageIDs[message];
	}

	public void Remove(ChunkedMessage msgID)
	{
		_messageIDs.Remove(msgID);
	}

	public void RemoveStale()
	{
		// Entries whose last update is more than 4000 ms of NetworkHelper.GetTickCount older than now are
		// dropped.
		int cutoff = NetworkHelper.GetTickCount();
		// Materialised with ToList because removing from a Dictionary while enumerating it throws.
		IEnumerable<ChunkedMessage> enumerable = (from pair in _messageIDs
			where cutoff - pair.Value.GetLastUpdatedTicks() > 4000
			select pair.Value).ToList();
		if (enumerable != null)
		{
			foreach (ChunkedMessage item in enumerable)
			{
				_messageIDs.Remove(item);
			}
		}
	}

	public void Clear()
	{
		_messageIDs.Clear();
	}

	public static void RunIntegrityCheck()
	{
		try
		{
			// Example: ceil(10000 / 454) = 23 chunks. The last chunk starts at 22 * 454 = 9988 and
			// is 12 bytes long.
			int chunkSize = 454;
			int totalSize = 10000;
			int chunkCount = (int)Math.Ceiling((double)totalSize / (double)chunkSize);
			byte[] array = new byte[totalSize];
			for (int i = 0; i < totalSize; i++)
			{
				array[i] = (byte)((double)i / (double)chunkCount);
			}
			HashSet<int> hashSet = new HashSet<int>();
			for (int j = 0; j < chunkCount; j++)
			{
				hashSet.Add(j);
			}
			Random random = new Random();
			ChunkedMessage message = new ChunkedMessage(Guid.NewGuid(), (uint)random.Next());
			message.SetChunkCount((uint)chunkCount);
			// Picks random indices until every chunk has been sent at least once, so chunks arrive
			// out of order and some arrive more than once.
			while (hashSet.Count > 0)
			{
				int index = random.Next(chunkCount);
				int offset = chunkSize * index;
				int length = Math.Min(chunkSize, totalSize - offset);
				message.SetChunk(array, offset, length, (uint)index);
				hashSet.Remove(index);
			}
			// Reports by comparing the source bytes with the reassembled Message.
			Console.WriteLine(ByteArrayEquality.ArraysEqual(array, message.Message) ? ResourceStrings.blv(739900471) : ResourceStrings.blv(739900443));
		}
		catch
		{
			Console.WriteLine(ResourceStrings.blv(739900460));
		}
	}
}
