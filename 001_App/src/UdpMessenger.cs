internal sealed class UdpMessenger
{
    private System.Collections.Generic.List<UdpMessenger.ClientEntry> clients = new System.Collections.Generic.List<UdpMessenger.ClientEntry>();

    private System.Collections.Generic.Queue<Fingerprint> recentPackets = new System.Collections.Generic.Queue<Fingerprint>();

    private KeyStore keyStore = new KeyStore();

    private int port = 11100;
    private ushort protocolId = 32800;
    private ushort protocolVersion = 0;

    private System.Guid clientId = new System.Guid("312b24b8-8bd6-45de-aa74-3de45cc412e2");
    private uint sequenceNumber = 0;
    private uint messageId = 0;

    private bool encryptionEnabled = false;
    private PacketCipher cipher = new PacketCipher();
    private readonly byte[] hashSalt = System.Text.Encoding.ASCII.GetBytes("HASH_SALT_PLACEHOLDER");

    private MessageHandler2 messageReceived;

    private static System.Guid broadcastId;

    public void AddMessageHandler(MessageHandler2 handler)
    {
        MessageHandler2 current;
        MessageHandler2 original = messageReceived;
        do
        {
            current = original;
            MessageHandler2 value = (MessageHandler2)System.Delegate.Combine(current, handler);
            original = System.Threading.Interlocked.CompareExchange<MessageHandler2>(ref messageReceived, value, current);
        }
        while (original != current);
    }

    public void RemoveMessageHandler(MessageHandler2 handler)
    {
        MessageHandler2 current;
        MessageHandler2 original = messageReceived;
        do
        {
            current = original;
            MessageHandler2 value = (MessageHandler2)System.Delegate.Remove(current, handler);
            original = System.Threading.Interlocked.CompareExchange<MessageHandler2>(ref messageReceived, value, current);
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

    public void SetEncryptionEnabled(bool enabled)
    {
        this.encryptionEnabled = enabled;
    }

    private void CleanupClients()
    {
        while (!App.Views.ShellApplication.Manager.nqt)
        {
            System.Collections.Generic.List<UdpMessenger.ClientEntry> snapshot;
            lock (this.clients)
            {
                snapshot = System.Linq.Enumerable.ToList(this.clients);
            }
            foreach (UdpMessenger.ClientEntry entry in snapshot)
            {
                if (Clock.dus() - entry.LastActivityTick > 4000)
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
        this.cipher.bsy(array3, 0, array3.Length);
    }

    public void Send(System.Guid destination, MessageType type, DefaultStream stream)
    {
        Packet packet;
        CodecStream codec;
        if (this.protocolVersion == 1000 || this.IsKeyExchange(type))
        {
            packet = new Packet();
            codec = new CodecStream(stream);
        }
        else
        {
            if (this.protocolVersion < 1001 || this.protocolVersion > 1012)
            {
                return;
            }
            packet = new UintTriplePacket();
            codec = new StreamAdapter(stream);
        }
        if (type == MessageType.KeyExchange)
        {
            string app = (string)stream.hmm[0];
            byte[] key = (byte[])stream.hmm[1];
            this.SetCipherKey(app, key);
        }
        packet.kaq = this.protocolId;
        packet.kar = (ushort)((type == MessageType.KeyExchange) ? 0 : this.protocolVersion);
        packet.kas = this.clientId;
        packet.kat = destination;
        packet.kav = (ushort)type;
        packet.kau = System.BitConverter.GetBytes(this.sequenceNumber++);
        bool encrypt = type != MessageType.KeyExchange && this.protocolVersion >= 1003 || (type == MessageType.KeyExchange && !this.encryptionEnabled);
        this.SendPacket(packet, codec, encrypt);
    }

    private void SendPacket(Packet packet, CodecStream codec, bool encrypt)
    {
        byte[] buffer = new byte[0];
        int length = 0;
        if (codec.InnerTransform == null)
        {
            System.Array.Resize<byte>(ref buffer, packet.MessageTypeId());
        }
        else
        {
            length = codec.Read(ref buffer, packet.MessageTypeId(), buffer.Length);
        }
        if (packet.MessageTypeId() + length > packet.MessageLength())
        {
            if (this.protocolVersion < 1001)
            {
                return;
            }
            this.SendChunked(packet, buffer, packet.MessageTypeId() + length, encrypt);
            return;
        }
        else
        {
            packet.kaw = (ushort)length;
            length = packet.kay(ref buffer, 0);
            System.Collections.Generic.List<UdpMessenger.ClientEntry> targets = this.CreateClients();
            this.SendToAll(targets, buffer, packet.MessageTypeId() + packet.kaw, encrypt);
            return;
        }
    }

    private void SendChunked(Packet packet, byte[] data, int length, bool encrypt)
    {
        System.Collections.Generic.List<UdpMessenger.ClientEntry> targets = this.CreateClients();
        System.Threading.WaitHandle[] responseEvents = System.Linq.Enumerable.ToArray<System.Threading.AutoResetEvent>(System.Linq.Enumerable.Select<UdpMessenger.ClientEntry, System.Threading.AutoResetEvent>(targets, (UdpMessenger.ClientEntry entry) => entry.ResponseEvent));

        UintTriplePacket chunk = new UintTriplePacket();
        chunk.kaq = packet.kaq;
        chunk.kar = packet.kar;
        chunk.kas = packet.kas;
        chunk.kat = packet.kat;
        chunk.kav = packet.kav;
        chunk.major = this.messageId++;
        chunk.build = (uint)System.Math.Ceiling((double)length / (double)(chunk.MessageLength() - chunk.MessageTypeId()));
        byte[] buffer = new byte[chunk.MessageLength()];
        uint chunkIndex = 0u;
        for (int offset = packet.MessageTypeId(); offset < length; offset += chunk.kaw)
        {
            chunk.kau = System.BitConverter.GetBytes(this.sequenceNumber++);
            chunk.kaw = (ushort)System.Math.Min(length - offset, chunk.MessageLength() - chunk.MessageTypeId());
            chunk.minor = chunkIndex;
            chunk.kay(ref buffer, 0);
            System.Array.Copy(data, offset, buffer, chunk.MessageTypeId(), chunk.kaw);
            this.SendToAll(targets, buffer, chunk.MessageTypeId() + chunk.kaw, encrypt);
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
                SecureRandom.bvw(ref array, 0, 16);
                this.cipher.bsz(array, 0, 16);
                int written;
                if (!this.cipher.bta(data, 0, length, ref array, 16, out written, ref array, 16 + length, 16))
                {
                    return;
                }
                client.Send(array, array.Length, remoteEP);
            }
            else
            {
                client.Send(data, length, remoteEP);
            }
            entry.LastActivityTick = Clock.dus();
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
            entry.LastActivityTick = Clock.dus();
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
                                entry2.LastActivityTick = Clock.dus();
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
                this.cipher.bsz(data, 0, 16);
                int written;
                if (!this.cipher.btb(data, 16, array.Length, ref array, 0, out written, data, data.Length - 16, 16))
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
        if (Packet.kbg(data, data.Length) != this.protocolId)
        {
            throw new InvalidChunkException();
        }
        ushort version = Packet.kbh(data, data.Length);
        MessageType type = (MessageType)Packet.kbi(data, data.Length);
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
        if (Packet.kbg(data, data.Length) != this.protocolId)
        {
            throw new InvalidChunkException();
        }
        ushort version = Packet.kbh(data, data.Length);
        MessageType type = (MessageType)Packet.kbi(data, data.Length);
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

    private bool ValidatePacket(Packet packet, byte[] data)
    {
        if (packet.kbc(data, 0) != packet.MessageTypeId())
        {
            throw new InvalidChunkException();
        }
        if (packet.kat != this.clientId && UdpMessenger.GetBroadcastId() != packet.kat)
        {
            throw new InvalidChunkException();
        }
        return !this.IsDuplicate(packet.kas, packet.kau);
    }

    private bool IsDuplicate(System.Guid sender, byte[] sequence)
    {
        bool result;
        lock (this.recentPackets)
        {
            if (System.Linq.Enumerable.Count<Fingerprint>(System.Linq.Enumerable.Where<Fingerprint>(this.recentPackets, (Fingerprint known) => known.Id == sender && Clock.dux(known.Salt, sequence))) == 0)
            {
                Fingerprint item = new Fingerprint
                {
                    Id = sender,
                    Salt = sequence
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
        Packet packet = new Packet();
        if (!this.ValidatePacket(packet, data))
        {
            return;
        }
        CodecStream codec = new CodecStream(null);
        if (codec.Write(data, packet.MessageTypeId(), packet.kaw) != packet.kaw)
        {
            throw new InvalidChunkException();
        }
        this.RaiseMessageReceived(packet, codec);
    }

    private void HandleChunkPacket(byte[] data, UdpMessenger.ClientEntry entry)
    {
        UintTriplePacket packet = new UintTriplePacket();
        if (!this.ValidatePacket(packet, data))
        {
            return;
        }
        if (packet.kav == 99)
        {
            entry.ResponseEvent.Set();
        }
        else if (packet.build > 1u)
        {
            ChunkedMessage message = null;
            lock (this.keyStore)
            {
                message = this.keyStore.GetOrCreate(packet.kas, packet.major);
            }
            message.SetVersion(packet.kav);
            message.SetChunkCount(packet.build);
            message.SetChunk(data, packet.MessageTypeId(), packet.kaw, packet.minor);
            ushort version = Packet.kbh(data, data.Length);
            this.SendAcknowledge(packet, entry, version);
            if (!message.AllChunksPresent())
            {
                return;
            }
            byte[] content = message.Message;
            StreamAdapter adapter = new StreamAdapter(null);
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
            StreamAdapter adapter2 = new StreamAdapter(null);
            if (adapter2.Write(data, packet.MessageTypeId(), packet.kaw) != packet.kaw)
            {
                throw new InvalidChunkException();
            }
            this.RaiseMessageReceived(packet, adapter2);
        }
    }

    private void RaiseMessageReceived(Packet packet, CodecStream codec)
    {
        if (this.messageReceived == null)
        {
            return;
        }
        MessageHandler2 handler = this.messageReceived;

        PeerState state = new PeerState();
        state.Port = packet.kar;
        state.SessionId = packet.kas;
        state.ClientId = packet.kat;
        state.Flags = packet.kav;
        state.Secret = packet.kau;
        state.Policy = codec.InnerTransform;
        handler(this, state);
    }

    private void SendAcknowledge(UintTriplePacket packet, UdpMessenger.ClientEntry entry, ushort version)
    {
        UintTriplePacket ack = new UintTriplePacket();
        ack.kaq = this.protocolId;
        ack.kar = version;
        ack.kas = this.clientId;
        ack.kat = packet.kas;
        ack.kau = System.BitConverter.GetBytes(this.sequenceNumber++);

        ack.kav = 99;
        ack.major = packet.major;
        ack.minor = packet.minor;
        ack.build = 1u;
        byte[] array = new byte[ack.MessageTypeId()];
        ack.kay(ref array, 0, ack.MessageTypeId());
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
