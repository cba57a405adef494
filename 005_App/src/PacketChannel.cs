using System;
using System.Net;
using System.Threading;

/// <summary>
/// TCP/UDP Socket 远程连接实现类。
/// </summary>
sealed class PacketChannel : QueuedSocketChannel, IChannel, ITlsChannel, IDisposable
{
    private bool mDisposeCalled;

    private int mTLVNotCompletePartLength;
    private byte[] mTLVNotCompletePart;

    /// <summary>
    /// The handler chain is swapped with compare-and-exchange in the add and remove methods, so
    /// handlers can be added or removed from any thread without losing a concurrent change.
    /// </summary>
    private StateCallback mFrameReceived;
    private bool mReceiveValid;
    /// <summary>
    /// Receive state for the 2-byte length-prefixed wrapper used when is_tlv_enable_flag is set.
    /// The value at index 2 is the wrapped length read from those 2 bytes.
    /// </summary>
    private int mTcpPackageNotCompletePartLength;
    private byte[] mTcpPackageNotCompletePart;
    private ushort mTcpPackageNotCompletePartLength2;
    private FrameMessage mSplitPacketBufferForSendPacket;
    private FrameMessage mReceiveNetPacket = new FrameMessage();

    public PacketChannel(string name, ChannelKind kind, ChannelOptions options)
        : base(name, kind, options)
    {
        mTLVNotCompletePartLength = 0;
        // Collects header bytes that arrive split across reads until HeaderLength bytes have come
        // in.
        mTLVNotCompletePart = new byte[DateValues.HeaderLength];
        mTcpPackageNotCompletePart = new byte[DateValues.TLLength + 16];
    }

    public PacketChannel(string name, ChannelBase channel, bool quicEnabled, ChannelKind transportType, ChannelOptions options)
        : base(name, channel, quicEnabled, transportType, options)
    {
        mTLVNotCompletePartLength = 0;
        mTLVNotCompletePart = new byte[DateValues.HeaderLength];
        mTcpPackageNotCompletePart = new byte[DateValues.TLLength + 16];
    }

    public void AddFrameReceived(StateCallback handler)
    {
        StateCallback current = mFrameReceived;
        StateCallback previous;
        // Retries until no other thread has replaced the delegate between the read and the
        // exchange.
        do
        {
            previous = current;
            StateCallback combined = (StateCallback)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref mFrameReceived, combined, previous);
        } while (current != previous);
    }

    public void RemoveFrameReceived(StateCallback handler)
    {
        StateCallback current = mFrameReceived;
        StateCallback previous;
        do
        {
            previous = current;
            StateCallback remaining = (StateCallback)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref mFrameReceived, remaining, previous);
        } while (current != previous);
    }

    public bool GetIsReady()
    {
        return mReceiveValid;
    }

    public void SetIsReady(bool enabled)
    {
        mReceiveValid = enabled;
    }

    public bool Send(byte[] macAddress, byte[] id, CallOperation operation, object payload)
    {
        return Send(macAddress, id, operation, payload, SendOptions2.None);
    }

    public bool Send(byte[] macAddress, byte[] id, CallOperation operation, object payload, SendOptions2 options)
    {
        byte[] data;
        if (payload is byte[])
        {
            data = (byte[])payload;
        }
        else if ((int)operation >= 195)
        {
            data = ObjectSerializer.Serialize(payload, options == SendOptions2.Compressed);
        }
        else
        {
            data = DateValues.ToBytes(payload);
        }
        FrameMessage message = new FrameMessage(macAddress, id, operation, data);
        return Send(message);
    }

    public override string ToString()
    {
        return "PacketChannel " + base.ToString();
    }

    /// <summary>
    /// 把数据包分成小块
    /// </summary>
    /// <param name="packet"></param>
    public bool Send(FrameMessage packet)
    {
        if (!IsConnected())
        {
            return false;
        }
        // Larger payloads are cut into blocks of MaximumPayloadLength, and only the last block is
        // shorter. For example, with a maximum of 1000 and a TLength of 2500 there are 3 blocks of
        // 1000, 1000 and 500 bytes, numbered from 1.
        if (packet.Header.TLength > DateValues.MaximumPayloadLength)
        {
            int offset = 0;
            int blocks = (int)Math.Ceiling((double)packet.Header.TLength / DateValues.MaximumPayloadLength);
            for (int i = 0; i < blocks; i++)
            {
                FrameMessage blockPacket = new FrameMessage();
                blockPacket.Header.WifiDongleMacAddress = packet.Header.WifiDongleMacAddress;
                blockPacket.Header.Type = packet.Header.Type;
                blockPacket.Header.Id = packet.Header.Id;
                blockPacket.Header.CurrentSplitPacketBlockIndex = i + 1;
                blockPacket.Header.SplitPacketBlocksCount = blocks;
                blockPacket.Header.TLength = i < blocks - 1 ? DateValues.MaximumPayloadLength : packet.Header.TLength - offset;
                blockPacket.Payload = new byte[blockPacket.Header.TLength];
                Buffer.BlockCopy(packet.Payload, offset, blockPacket.Payload, 0, blockPacket.Header.TLength);
                offset += blockPacket.Header.TLength;
                byte[] buffer = DateValues.GetSplitPacketBytesBE(blockPacket);
                Send(buffer, 0, buffer.Length);
            }
        }
        else
        { // 数据包比较小，单个的数据包就装得下。
            // The split fields are 1-based, so 0 means unset and is normalized to a single block
            // of one.
            if (packet.Header.CurrentSplitPacketBlockIndex == 0)
            {
                packet.Header.CurrentSplitPacketBlockIndex = 1;
            }
            if (packet.Header.SplitPacketBlocksCount == 0)
            {
                packet.Header.SplitPacketBlocksCount = 1;
            }
            byte[] buffer = DateValues.GetSplitPacketBytesBE(packet);
            Send(buffer, 0, buffer.Length);
        }
        return true;
    }

    protected override void ResetState()
    {
        mTLVNotCompletePartLength = 0;
        // A fresh header buffer is used so that a partial header from before the reset cannot
        // carry into the next frame.
        mTLVNotCompletePart = new byte[DateValues.HeaderLength];
        base.ResetState();
    }

    /// <summary>
    /// Joins the split blocks back into one message. Block 1 starts a new buffer, and each later
    /// block is appended in the order it arrives. When the last index arrives, the whole message is
    /// raised as a single frame of one block.
    /// </summary>
    protected override void SendChunk(object state)
    {
        FrameMessage packet = (FrameMessage)state;
        if (packet.Header.SplitPacketBlocksCount > 1)
        {
            if (packet.Header.CurrentSplitPacketBlockIndex == 1)
            {
                // Any unfinished message in progress is dropped here and replaced.
                mSplitPacketBufferForSendPacket = new FrameMessage(packet);
                return;
            }
            // A middle or last block that arrives without a block 1 before it is discarded.
            if (mSplitPacketBufferForSendPacket != null)
            {
                byte[] payload = new byte[mSplitPacketBufferForSendPacket.Payload.Length + packet.Header.TLength];
                Buffer.BlockCopy(mSplitPacketBufferForSendPacket.Payload, 0, payload, 0, mSplitPacketBufferForSendPacket.Payload.Length);
                Buffer.BlockCopy(packet.Payload, 0, payload, mSplitPacketBufferForSendPacket.Payload.Length, packet.Header.TLength);
                mSplitPacketBufferForSendPacket.Payload = payload;
                if (packet.Header.CurrentSplitPacketBlockIndex == packet.Header.SplitPacketBlocksCount)
                {
                    mSplitPacketBufferForSendPacket.Header.CurrentSplitPacketBlockIndex = 1;
                    mSplitPacketBufferForSendPacket.Header.SplitPacketBlocksCount = 1;
                    mSplitPacketBufferForSendPacket.Header.TLength = mSplitPacketBufferForSendPacket.Payload.Length;
                    RaiseFrameReceived(mSplitPacketBufferForSendPacket);
                    return;
                }
            }
        }
        else
        {
            RaiseFrameReceived(packet);
        }
    }

    private void RaiseFrameReceived(FrameMessage packet)
    {
        // Exceptions from handlers are logged and do not reach the receive path.
        try
        {
            if (mFrameReceived != null)
            {
                mFrameReceived(this, new DataEventArgs { Frame = packet });
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
    }

    /// <summary>
    /// Parses a stream of header and payload frames that can be split across calls. It returns
    /// false if the channel is shut down, or if a frame ends exactly at the end of this buffer
    /// while ContinuousReceive is off.
    /// </summary>
    private bool ReceiveWaitingTlv(byte[] buffer, int offset, int len)
    {
        bool isReceivedValid = true;
        int read_len = 0;
        while (read_len < len)
        {
            if (mTLVNotCompletePartLength < DateValues.HeaderLength)
            {
                int missingLen = Math.Min(DateValues.HeaderLength - mTLVNotCompletePartLength, len - read_len);
                Buffer.BlockCopy(buffer, offset + read_len, mTLVNotCompletePart, mTLVNotCompletePartLength, missingLen);
                mTLVNotCompletePartLength += missingLen;
                read_len += missingLen;
                if (mTLVNotCompletePartLength == DateValues.HeaderLength)
                {
                    mReceiveNetPacket.Header = DateValues.GetNetPacketHeader(mTLVNotCompletePart);
                    // A wrong magic value means the stream is out of step, and there is no way to
                    // resync, so the channel is closed.
                    if (mReceiveNetPacket.Header.Magic != 636490665)
                    {
                        Logger.LogError(string.Format("Invalid frame magic, expected {0} but got {1}.", 636490665, mReceiveNetPacket.Header.Magic));
                        Shutdown();
                        return false;
                    }
                    if (mReceiveNetPacket.Header.TLength > 0)
                    {
                        // Payloads over MaximumPayloadLength are refused before any allocation;
                        // the sender splits anything bigger, so each frame stays within this
                        // limit.
                        if (mReceiveNetPacket.Header.TLength > DateValues.MaximumPayloadLength)
                        {
                            Logger.LogError("Payload length is invalid." + ToString());
                            Shutdown();
                            return false;
                        }
                        mReceiveNetPacket.Payload = new byte[mReceiveNetPacket.Header.TLength];
                    }
                    else
                    {
                        mReceiveNetPacket.Payload = null;
                    }
                }
            }
            // The payload is copied only after the header is complete. The running count includes
            // the header, so the offset into the payload is count minus HeaderLength.
            if (mReceiveNetPacket.Header.TLength > 0 && mTLVNotCompletePartLength >=
                    DateValues.HeaderLength && mTLVNotCompletePartLength < mReceiveNetPacket.Header.TLength +
                        DateValues.HeaderLength)
            {
                int missingLen = Math.Min(mReceiveNetPacket.Header.TLength - (mTLVNotCompletePartLength - DateValues.HeaderLength), len - read_len);
                if (missingLen > 0)
                {
                    Buffer.BlockCopy(buffer, offset + read_len, mReceiveNetPacket.Payload, mTLVNotCompletePartLength - DateValues.HeaderLength, missingLen);
                    mTLVNotCompletePartLength += missingLen;
                    read_len += missingLen;
                }
            }
            // This is also true right after a header with TLength 0, which finishes a frame with
            // no payload.
            if (mTLVNotCompletePartLength == mReceiveNetPacket.Header.TLength + DateValues.HeaderLength)
            {
                EnqueueReceived(mReceiveNetPacket);
                mReceiveNetPacket = new FrameMessage();
                mTLVNotCompletePartLength = 0;
                if (read_len == len && (GetOptions() & ChannelOptions.ContinuousReceive) == 0)
                {
                    isReceivedValid = false;
                }
            }
        }
        return isReceivedValid;
    }

    protected override void OnReceive(byte[] fullPackage, int offset, int bytesRead, IPEndPoint remoteEndPoint)
    {
        int read_len = 0;
        bool isReceivedValid = true;
        if (is_tlv_enable_flag)
        {
            while (read_len < bytesRead)
            {
                if (is_tlv_enable_flag)
                {
                    if (mTcpPackageNotCompletePartLength < 2)
                    {
                        int missingLen = Math.Min(2 - mTcpPackageNotCompletePartLength, bytesRead - read_len);
                        Buffer.BlockCopy(fullPackage, offset + read_len, mTcpPackageNotCompletePart, mTcpPackageNotCompletePartLength, missingLen);
                        mTcpPackageNotCompletePartLength += missingLen;
                        read_len += missingLen;
                        if (mTcpPackageNotCompletePartLength == 2)
                        {
                            // BitConverter reads the length prefix in machine byte order.
                            mTcpPackageNotCompletePartLength2 = BitConverter.ToUInt16(mTcpPackageNotCompletePart, 0);
                        }
                    }
                    // The wrapped data is gathered into mTcpPackageNotCompletePart from offset 2,
                    // so it has to fit within TLLength plus 16 bytes.
                    if (mTcpPackageNotCompletePartLength < mTcpPackageNotCompletePartLength2 + 2)
                    {
                        int missingLen = Math.Min(mTcpPackageNotCompletePartLength2 - (mTcpPackageNotCompletePartLength - 2), bytesRead - read_len);
                        if (missingLen > 0)
                        {
                            Buffer.BlockCopy(fullPackage, offset + read_len, mTcpPackageNotCompletePart, mTcpPackageNotCompletePartLength, missingLen);
                            mTcpPackageNotCompletePartLength += missingLen;
                            read_len += missingLen;
                        }
                    }
                    if (mTcpPackageNotCompletePartLength == mTcpPackageNotCompletePartLength2 + 2)
                    {
                        byte[] buffer = FrameEncoder.RemoveTheDirectFlag(mTcpPackageNotCompletePart, 2, mTcpPackageNotCompletePartLength2);
                        isReceivedValid = ReceiveWaitingTlv(buffer, 0, buffer.Length);
                        mTcpPackageNotCompletePartLength = 0;
                    }
                }
            }
            // Open is called only if the last unwrapped frame did not ask to stop receiving.
            if (isReceivedValid)
            {
                Open();
            }
        }
        else
        {
            if (ReceiveWaitingTlv(fullPackage, offset, bytesRead))
            {
                Open();
            }
        }
    }

    public override void Stop()
    {
        try
        {
            base.Stop();
        }
        catch (Exception)
        {
        }
    }

    protected override void Dispose(bool disposeCalled)
    {
        // The flag makes sure Stop runs at most once, and only on an explicit Dispose; the base
        // Dispose is still called every time.
        if (!mDisposeCalled)
        {
            if (disposeCalled)
            {
                Stop();
            }
            mDisposeCalled = true;
        }
        base.Dispose(disposeCalled);
    }
}
