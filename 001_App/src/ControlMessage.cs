using System;

/// <summary>
/// Options of a control message to a device (DeviceModel.SendControlMessage); callers send None.
/// </summary>
internal enum CommandOptions
{
    None,
}

/// <summary>
/// The header of a control message: the agent (device) it comes from or goes to, and its kind.
/// </summary>
internal struct ControlMessageHeader
{
    public byte[] AgentID;
    public RequestKind MessageType;
}

/// <summary>
/// One control message of a device session: its header, its serialized body and, outgoing, its
/// options.
/// </summary>
internal sealed class ControlMessage
{
    public ControlMessageHeader MessageHeader;
    public byte[] Body;
    public CommandOptions Options;
}

internal sealed class ControlMessageReceivedEventArgs : EventArgs
{
    public ControlMessageReceivedEventArgs(ControlMessage controlMessage)
    {
        ControlMessage = controlMessage;
    }

    public ControlMessage ControlMessage { get; }
}

/// <summary>
/// The body of a ChatMessage control message: the line typed.
/// </summary>
[BinaryContract]
internal struct ChatPayload
{
    [FieldId(0)]
    public string hue;
}
