/*
 * Reassembles a message that arrives in numbered chunks. SetChunkCount sizes a list of empty
 * slots, SetChunk copies each piece into its slot and stamps the tick count, and Message joins the
 * slots in index order. A null or zero-length slot counts as missing everywhere, making
 * ComputeTotalLength return -1 and Message throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ChunkedMessage
{
    private Guid group_id;
    private ushort version;
    private uint expected_length;
    private uint chunk_count;
    private int last_updated_ticks;
    private List<byte[]> chunks = new List<byte[]>();

    public ChunkedMessage(Guid groupId, uint expectedLength)
    {
        this.group_id = groupId;
        this.expected_length = expectedLength;
        this.last_updated_ticks = NetworkHelper.GetTickCount();
    }

    public Guid GetGroupId()
    {
        return this.group_id;
    }

    public ushort GetVersion()
    {
        return this.version;
    }

    public void SetVersion(ushort value)
    {
        this.version = value;
    }

    public uint GetExpectedLength()
    {
        return this.expected_length;
    }

    /// <summary>
    /// The sender's id: with the serial, the key under which KeyStore (through IdentityComparer) finds
    /// the message.
    /// </summary>
    public Guid GetId()
    {
        return this.group_id;
    }

    /// <summary>The message's number, which KeyStore passes as the expected length.</summary>
    public uint GetSerial()
    {
        return this.expected_length;
    }

    public uint GetChunkCount()
    {
        return this.chunk_count;
    }

    public void SetChunkCount(uint count)
    {
        // Slots are rebuilt only when the count differs, which discards any chunks already stored.
        // A fresh message given 3 gets [null, null, null], and repeating 3 keeps stored chunks.
        if (count != this.chunks.Count)
        {
            this.chunk_count = count;
            this.chunks = Enumerable.Repeat<byte[]>(null, (int)this.chunk_count).ToList();
        }
    }

    public int GetLastUpdatedTicks()
    {
        return this.last_updated_ticks;
    }

    public bool AllChunksPresent()
    {
        // Before SetChunkCount the list is empty, so this returns true with no chunks at all.
        return !this.chunks.Exists(chunk => chunk == null || chunk.Length == 0);
    }

    public void SetChunk(byte[] data, int offset, int length, uint index)
    {
        // Rejects empty pieces and indexes past the count. A repeated index replaces the earlier
        // piece.
        if (length <= 0 || index >= this.chunk_count)
        {
            throw new InvalidChunkException();
        }

        // The piece is copied out, so the caller may reuse its receive buffer.
        this.chunks[(int)index] = new byte[length];
        Buffer.BlockCopy(data, offset, this.chunks[(int)index], 0, length);
        this.last_updated_ticks = NetworkHelper.GetTickCount();
    }

    public int ComputeTotalLength()
    {
        int total = 0;
        foreach (byte[] chunk in this.chunks)
        {
            if (chunk == null || chunk.Length == 0)
            {
                // -1 marks a missing slot, because any real total is at least 0.
                return -1;
            }

            total += chunk.Length;
        }

        return total;
    }

    public byte[] Message
    {
        get
        {
            int total = ComputeTotalLength();
            if (total < 0)
            {
                throw new InvalidChunkException();
            }

            byte[] message = new byte[total];
            int position = 0;
            // Chunks of 4, 4 and 2 bytes give a 10-byte message copied at positions 0, 4 and 8.
            foreach (byte[] chunk in this.chunks)
            {
                if (chunk == null || chunk.Length == 0 || position + chunk.Length > total)
                {
                    throw new InvalidChunkException();
                }

                Buffer.BlockCopy(chunk, 0, message, position, chunk.Length);
                position += chunk.Length;
            }

            return message;
        }
    }
}
