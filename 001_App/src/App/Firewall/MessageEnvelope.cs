using System;

/// <summary>
/// A message the protocol client received, as the hub's dispatcher (ServerManager.HandleMessage) and its
/// subscribers read it: the header names its kind and the device session it came through, the body is
/// the serialized record. On the wire it travels as the SDK's CipherEnvelope (its PayloadHeader carries
/// the kind); DeviceId is not on the wire: it is the device session that delivered the message, 0 for
/// the server connection itself.
/// </summary>
internal sealed class MessageEnvelope
{
    public EnvelopeHeader Header;

    public byte[] Body;

    public MessageEnvelope(MessageType kind, int deviceId, byte[] body)
    {
        Header.Kind = kind;
        Header.DeviceId = deviceId;
        Body = body;
    }

    /// <summary>The body under the name MapViewModel reads it by.</summary>
    public byte[] Message
    {
        get { return Body; }
    }
}

internal struct EnvelopeHeader
{
    public MessageType Kind;

    public int DeviceId;

    /// <summary>The kind under the name MapViewModel reads it by.</summary>
    public MessageType ServerRequest
    {
        get { return Kind; }
    }
}

/// <summary>
/// Carries a received message to the hub's dispatcher and to the handlers the hub forwards it to
/// (MapViewModel takes it as MessageEventArgs, under the name LastServerNotification).
/// </summary>
internal sealed class MessageReceivedArgs : EventArgs
{
    public MessageEnvelope Envelope { get; set; }

    public MessageEnvelope LastServerNotification
    {
        get { return Envelope; }
    }
}

/// <summary>A handler of received messages (ServerManager.AddStatusHandler, MapViewModel).</summary>
internal delegate void MessageHandler(object sender, MessageReceivedArgs args);
