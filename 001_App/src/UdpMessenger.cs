internal sealed class UdpMessenger
{
    private System.Collections.Generic.List<UdpMessenger.ClientEntry> clients = new System.Collections.Generic.List<UdpMessenger.ClientEntry>();

    private System.Collections.Generic.Queue<KeyRecord> recentPackets = new System.Collections.Generic.Queue<KeyRecord>();

    private KeyStore keyStore = new KeyStore();

    private int port = 11100;
    private ushort protocolId = 32800;
    private ushort protocolVersion = 0;

    private System.Guid clientId = new System.Guid("312b24b8-8bd6-45de-aa74-3de45cc412e2");
    private uint sequenceNumber = 0;
    private uint messageId = 0;

    private bool noEncryptionSupport = false;
    private AesGcmCipher cipher = new AesGcmCipher();
    private readonly byte[] hashSalt = System.Text.Encoding.ASCII.GetBytes("HASH_SALT_PLACEHOLDER");

    private PacketHandler messageReceived;

    private static System.Guid broadcastId;

    /// <summary>
    /// Both callers pass the router's NoEncryptionSupport setting (SetNoEncryptionSupport passes its later
    /// changes) and an empty id, which keeps the client id above. The clean-up loop closes the sockets left idle for 4 s,
    /// since every send opens new ones.
    /// </summary>
    public UdpMessenger(bool noEncryptionSupport, System.Guid clientId)
    {
        this.noEncryptionSupport = noEncryptionSupport;
        if (clientId != System.Guid.Empty)
        {
            this.clientId = clientId;
        }
        System.Threading.Thread cleanup = new System.Threading.Thread(this.CleanupClients);
        cleanup.IsBackground = true;
        cleanup.Start();
    }

    public void AddMessageHandler(PacketHandler handler)
    {
        PacketHandler current;
        PacketHandler original = messageReceived;
        do
        {
            current = original;
            PacketHandler value = (PacketHandler)System.Delegate.Combine(current, handler);
            original = System.Threading.Interlocked.CompareExchange<PacketHandler>(ref messageReceived, value, current);
        }
        while (original != current);
    }

    public void RemoveMessageHandler(PacketHandler handler)
    {
        PacketHandler current;
        PacketHandler original = messageReceived;
        do
        {
            current = original;
            PacketHandler value = (PacketHandler)System.Delegate.Remove(current, handler);
            original = System.Threading.Interlocked.CompareExchange<PacketHandler>(ref messageReceived, value, current);
        }
        while (original != current);
    }

    public static System.Guid GetBroadcastId()
    {
        UdpMessenger.broadcastId = new System.Guid(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(byte.MaxValue, 16)));
        return UdpMessenger.broadcastId;
    }

    public ushort GetProtocolVersion()
    {
        return this.protocolVersion;
    }

    public void SetProtocolVersion(ushort version)
    {
        this.protocolVersion = version;
    }

    public void Reset()
    {
        lock (this.clients)
        {
            foreach (UdpMessenger.ClientEntry entry in this.clients)
            {
                entry.Client.Close();
            }
            this.clients.Clear();
        }
        lock (this.recentPackets)
        {
            this.recentPackets.Clear();
        }
        lock (this.keyStore)
        {
            this.keyStore.Clear();
        }
    }

    public void SetNoEncryptionSupport(bool noEncryptionSupport)
    {
        this.noEncryptionSupport = noEncryptionSupport;
    }

    private void CleanupClients()
    {
        while (!System.Environment.HasShutdownStarted)
        {
            System.Collections.Generic.List<UdpMessenger.ClientEntry> snapshot;
            lock (this.clients)
            {
                snapshot = System.Linq.Enumerable.ToList(this.clients);
            }
            foreach (UdpMessenger.ClientEntry entry in snapshot)
            {
                if (NetworkHelper.GetTickCount() - entry.LastActivityTick > 4000)
                {
                    entry.Client.Close();
                    lock (this.clients)
                    {
                        this.clients.Remove(entry);
                    }
                }
            }
            System.Threading.Thread.Sleep(100);
        }
    }

    private bool IsKeyExchange(MessageType type)
    {
        return type == MessageType.KeyExchange || type == MessageType.KeyExchangeResponse;
    }

    private void SetCipherKey(string application, byte[] key)
    {
        byte[] array = System.Text.Encoding.ASCII.GetBytes(application);
        byte[] array2 = new byte[array.Length + key.Length + this.hashSalt.Length];
        System.Buffer.BlockCopy(array, 0, array2, 0, array.Length);
        System.Buffer.BlockCopy(key, 0, array2, array.Length, key.Length);
        System.Buffer.BlockCopy(this.hashSalt, 0, array2, array.Length + key.Length, this.hashSalt.Length);
        byte[] array3 = System.Security.Cryptography.SHA256.Create().ComputeHash(array2);
        this.cipher.SetKey(array3, 0, array3.Length);
    }

    public void Send(System.Guid destination, MessageType type, RouterMessage stream)
    {
        PacketHeader packet;
        StreamWrapper codec;
        if (this.protocolVersion == 1000 || this.IsKeyExchange(type))
        {
            packet = new PacketHeader();
            codec = new StreamWrapper(stream);
        }
        else
        {
            if (this.protocolVersion < 1001 || this.protocolVersion > 1012)
            {
                return;
            }
            packet = new BinaryRecord();
            codec = new StreamWrapper(stream);
        }
        if (type == MessageType.KeyExchange)
        {
            string app = (string)stream.Objects[0];
            byte[] key = (byte[])stream.Objects[1];
            this.SetCipherKey(app, key);
        }
        packet.Version = this.protocolId;
        packet.Flags = (ushort)((type == MessageType.KeyExchange) ? 0 : this.protocolVersion);
        packet.SourceId = this.clientId;
        packet.TargetId = destination;
        packet.Length = (ushort)type;
        packet.Signature = System.BitConverter.GetBytes(this.sequenceNumber++);
        bool encrypt = type != MessageType.KeyExchange && this.protocolVersion >= 1003 || (type == MessageType.KeyExchange && !this.noEncryptionSupport);
        this.SendPacket(packet, codec, encrypt);
    }

    private void SendPacket(PacketHeader packet, StreamWrapper codec, bool encrypt)
    {
        byte[] buffer = new byte[0];
        int length = 0;
        if (codec.innerStream == null)
        {
            System.Array.Resize<byte>(ref buffer, packet.GetHeaderLength());
        }
        else
        {
            length = codec.Read(ref buffer, packet.GetHeaderLength(), buffer.Length);
        }
        if (packet.GetHeaderLength() + length > packet.GetBufferSize())
        {
            if (this.protocolVersion < 1001)
            {
                return;
            }
            this.SendChunked(packet, buffer, packet.GetHeaderLength() + length, encrypt);
            return;
        }
        else
        {
            packet.Checksum = (ushort)length;
            length = packet.Serialize(ref buffer, 0);
            System.Collections.Generic.List<UdpMessenger.ClientEntry> targets = this.CreateClients();
            this.SendToAll(targets, buffer, packet.GetHeaderLength() + packet.Checksum, encrypt);
            return;
        }
    }

    private void SendChunked(PacketHeader packet, byte[] data, int length, bool encrypt)
    {
        System.Collections.Generic.List<UdpMessenger.ClientEntry> targets = this.CreateClients();
        System.Threading.WaitHandle[] responseEvents = System.Linq.Enumerable.ToArray<System.Threading.AutoResetEvent>(System.Linq.Enumerable.Select<UdpMessenger.ClientEntry, System.Threading.AutoResetEvent>(targets, (UdpMessenger.ClientEntry entry) => entry.ResponseEvent));

        BinaryRecord chunk = new BinaryRecord();
        chunk.Version = packet.Version;
        chunk.Flags = packet.Flags;
        chunk.SourceId = packet.SourceId;
        chunk.TargetId = packet.TargetId;
        chunk.Length = packet.Length;
        chunk.Version2 = this.messageId++;
        chunk.Checksum2 = (uint)System.Math.Ceiling((double)length / (double)(chunk.GetBufferSize() - chunk.GetHeaderLength()));
        byte[] buffer = new byte[chunk.GetBufferSize()];
        uint chunkIndex = 0u;
        for (int offset = packet.GetHeaderLength(); offset < length; offset += chunk.Checksum)
        {
            chunk.Signature = System.BitConverter.GetBytes(this.sequenceNumber++);
            chunk.Checksum = (ushort)System.Math.Min(length - offset, chunk.GetBufferSize() - chunk.GetHeaderLength());
            chunk.Sequence = chunkIndex;
            chunk.Serialize(ref buffer, 0);
            System.Array.Copy(data, offset, buffer, chunk.GetHeaderLength(), chunk.Checksum);
            this.SendToAll(targets, buffer, chunk.GetHeaderLength() + chunk.Checksum, encrypt);
            if (System.Threading.WaitHandle.WaitAny(responseEvents, 5000) == System.Threading.WaitHandle.WaitTimeout)
            {
                return;
            }
            chunkIndex += 1u;
        }
    }

    private void SendToAll(System.Collections.Generic.List<UdpMessenger.ClientEntry> targets, byte[] data, int length, bool encrypt)
    {
        foreach (UdpMessenger.ClientEntry current in targets)
        {
            this.SendTo(current, data, length, encrypt);
        }
    }

    private void SendTo(UdpMessenger.ClientEntry entry, byte[] data, int length, bool encrypt)
    {
        try
        {
            System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(System.Net.IPAddress.Broadcast, this.port);
            System.Net.Sockets.UdpClient client = entry.Client;
            if (encrypt)
            {
                byte[] array = new byte[16 + length + 16];
                NativeHelpers.FillRandomBytes(ref array, 0, 16);
                this.cipher.SetIv(array, 0, 16);
                int written;
                if (!this.cipher.Encrypt(data, 0, length, ref array, 16, out written, ref array, 16 + length, 16))
                {
                    return;
                }
                client.Send(array, array.Length, remoteEP);
            }
            else
            {
                client.Send(data, length, remoteEP);
            }
            entry.LastActivityTick = NetworkHelper.GetTickCount();
        }
        catch
        {
        }
    }

    private System.Collections.Generic.List<UdpMessenger.ClientEntry> CreateClients()
    {
        System.Collections.Generic.List<UdpMessenger.ClientEntry> list = new System.Collections.Generic.List<UdpMessenger.ClientEntry>();
        try
        {
            System.Net.IPEndPoint ipep = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
            System.Net.Sockets.UdpClient udpClient = new System.Net.Sockets.UdpClient(ipep);
            udpClient.Client.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute, 1);
            UdpMessenger.ClientEntry entry = new UdpMessenger.ClientEntry();
            entry.EndPoint = ipep;
            entry.Client = udpClient;
            entry.LastActivityTick = NetworkHelper.GetTickCount();
            entry.ResponseEvent = new System.Threading.AutoResetEvent(false);
            udpClient.BeginReceive(new System.AsyncCallback(this.OnReceive), entry);
            list.Add(entry);
        }
        catch
        {
        }
        foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            if (networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
            {
                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation unicastIPAddressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    if (unicastIPAddressInformation.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        System.Net.IPAddress iPAddress = unicastIPAddressInformation.Address;
                        if (!iPAddress.ToString().Contains(ResourceStrings.blv(739901419)))
                        {
                            try
                            {
                                System.Net.IPEndPoint ipep2 = new System.Net.IPEndPoint(iPAddress, 0);
                                System.Net.Sockets.UdpClient udpClient2 = new System.Net.Sockets.UdpClient(ipep2);
                                udpClient2.Client.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute, 1);
                                UdpMessenger.ClientEntry entry2 = new UdpMessenger.ClientEntry();
                                entry2.EndPoint = ipep2;
                                entry2.Client = udpClient2;
                                entry2.LastActivityTick = NetworkHelper.GetTickCount();
                                entry2.ResponseEvent = new System.Threading.AutoResetEvent(false);
                                udpClient2.BeginReceive(new System.AsyncCallback(this.OnReceive), entry2);
                                list.Add(entry2);
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
            }
        }
        lock (this.clients)
        {
            this.clients.AddRange(list);
        }
        return list;
    }

    private void OnReceive(System.IAsyncResult result)
    {
        try
        {
            UdpMessenger.ClientEntry entry = (UdpMessenger.ClientEntry)result.AsyncState;
            System.Net.Sockets.UdpClient client = entry.Client;
            System.Net.IPEndPoint ipep = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
            byte[] array = client.EndReceive(result, ref ipep);
            this.ProcessDatagram(array, entry);
            client.BeginReceive(new System.AsyncCallback(this.OnReceive), entry);
        }
        catch
        {
        }
    }

    private void ProcessDatagram(byte[] data, UdpMessenger.ClientEntry entry)
    {
        try
        {
            if (data.Length < 32)
            {
                this.HandlePlain(data, entry);
            }
            else
            {
                byte[] array = new byte[data.Length - 16 - 16];
                this.cipher.SetIv(data, 0, 16);
                int written;
                if (!this.cipher.Decrypt(data, 16, array.Length, ref array, 0, out written, data, data.Length - 16, 16))
                {
                    this.HandlePlain(data, entry);
                }
                else
                {
                    this.HandleDecrypted(array, entry);
                }
            }
            lock (this.keyStore)
            {
                this.keyStore.RemoveStale();
            }
        }
        catch
        {
        }
    }

    private void HandlePlain(byte[] data, UdpMessenger.ClientEntry entry)
    {
        if (PacketHeader.ReadHeaderStart(data, data.Length) != this.protocolId)
        {
            throw new InvalidChunkException();
        }
        ushort version = PacketHeader.ReadAtOffset2(data, data.Length);
        MessageType type = (MessageType)PacketHeader.ReadAtOffset40(data, data.Length);
        if (version == 1000 || this.IsKeyExchange(type))
        {
            this.HandleSinglePacket(data);
            return;
        }
        if (version == 1001 || version == 1002)
        {
            this.HandleChunkPacket(data, entry);
            return;
        }
        throw new InvalidChunkException();
    }

    private void HandleDecrypted(byte[] data, UdpMessenger.ClientEntry entry)
    {
        if (PacketHeader.ReadHeaderStart(data, data.Length) != this.protocolId)
        {
            throw new InvalidChunkException();
        }
        ushort version = PacketHeader.ReadAtOffset2(data, data.Length);
        MessageType type = (MessageType)PacketHeader.ReadAtOffset40(data, data.Length);
        if (!this.IsKeyExchange(type))
        {
            if (version >= 1003 && version <= 1012)
            {
                this.HandleChunkPacket(data, entry);
                return;
            }
            throw new InvalidChunkException();
        }
        else
        {
            this.HandleSinglePacket(data);
            return;
        }
    }

    private bool ValidatePacket(PacketHeader packet, byte[] data)
    {
        if (packet.Deserialize(data, 0) != packet.GetHeaderLength())
        {
            throw new InvalidChunkException();
        }
        if (packet.TargetId != this.clientId && UdpMessenger.GetBroadcastId() != packet.TargetId)
        {
            throw new InvalidChunkException();
        }
        return !this.IsDuplicate(packet.SourceId, packet.Signature);
    }

    private bool IsDuplicate(System.Guid sender, byte[] sequence)
    {
        bool result;
        lock (this.recentPackets)
        {
            if (System.Linq.Enumerable.Count<KeyRecord>(System.Linq.Enumerable.Where<KeyRecord>(this.recentPackets, (KeyRecord known) => known.Id == sender && ByteArrayEquality.ArraysEqual(known.Data, sequence))) == 0)
            {
                KeyRecord item = new KeyRecord
                {
                    Id = sender,
                    Data = sequence
                };
                this.recentPackets.Enqueue(item);
                while (this.recentPackets.Count > 50)
                {
                    this.recentPackets.Dequeue();
                }
                result = false;
            }
            else
            {
                result = true;
            }
        }
        return result;
    }

    private void HandleSinglePacket(byte[] data)
    {
        PacketHeader packet = new PacketHeader();
        if (!this.ValidatePacket(packet, data))
        {
            return;
        }
        StreamWrapper codec = new StreamWrapper(null);
        if (codec.Write(data, packet.GetHeaderLength(), packet.Checksum) != packet.Checksum)
        {
            throw new InvalidChunkException();
        }
        this.RaiseMessageReceived(packet, codec);
    }

    private void HandleChunkPacket(byte[] data, UdpMessenger.ClientEntry entry)
    {
        BinaryRecord packet = new BinaryRecord();
        if (!this.ValidatePacket(packet, data))
        {
            return;
        }
        if (packet.Length == 99)
        {
            entry.ResponseEvent.Set();
        }
        else if (packet.Checksum2 > 1u)
        {
            ChunkedMessage message = null;
            lock (this.keyStore)
            {
                message = this.keyStore.GetOrCreate(packet.SourceId, packet.Version2);
            }
            message.SetVersion(packet.Length);
            message.SetChunkCount(packet.Checksum2);
            message.SetChunk(data, packet.GetHeaderLength(), packet.Checksum, packet.Sequence);
            ushort version = PacketHeader.ReadAtOffset2(data, data.Length);
            this.SendAcknowledge(packet, entry, version);
            if (!message.AllChunksPresent())
            {
                return;
            }
            byte[] content = message.Message;
            StreamWrapper adapter = new StreamWrapper(null);
            if (adapter.Write(content, 0, content.Length) != content.Length)
            {
                throw new InvalidChunkException();
            }
            this.RaiseMessageReceived(packet, adapter);
            lock (this.keyStore)
            {
                this.keyStore.Remove(message);
            }
        }
        else
        {
            StreamWrapper adapter2 = new StreamWrapper(null);
            if (adapter2.Write(data, packet.GetHeaderLength(), packet.Checksum) != packet.Checksum)
            {
                throw new InvalidChunkException();
            }
            this.RaiseMessageReceived(packet, adapter2);
        }
    }

    private void RaiseMessageReceived(PacketHeader packet, StreamWrapper codec)
    {
        if (this.messageReceived == null)
        {
            return;
        }
        PacketHandler handler = this.messageReceived;

        Packet state = new Packet();
        state.Version = packet.Flags;
        state.SourceId = packet.SourceId;
        state.TargetId = packet.TargetId;
        state.Flags = packet.Length;
        state.Payload = packet.Signature;
        state.Header = codec.innerStream;
        handler(this, state);
    }

    private void SendAcknowledge(BinaryRecord packet, UdpMessenger.ClientEntry entry, ushort version)
    {
        BinaryRecord ack = new BinaryRecord();
        ack.Version = this.protocolId;
        ack.Flags = version;
        ack.SourceId = this.clientId;
        ack.TargetId = packet.SourceId;
        ack.Signature = System.BitConverter.GetBytes(this.sequenceNumber++);

        ack.Length = 99;
        ack.Version2 = packet.Version2;
        ack.Sequence = packet.Sequence;
        ack.Checksum2 = 1u;
        byte[] array = new byte[ack.GetHeaderLength()];
        ack.SerializeRange(ref array, 0, ack.GetHeaderLength());
        this.SendTo(entry, array, array.Length, version >= 1003);
    }

    private sealed class ClientEntry
    {
        public System.Net.Sockets.UdpClient Client;

        public System.Net.IPEndPoint EndPoint;

        public int LastActivityTick;

        public System.Threading.AutoResetEvent ResponseEvent;
    }
}
