/// <summary>
/// Callback signature for receiving a Packet together with its sender object.
/// </summary>
internal delegate void PacketHandler(object sender, Packet packet);
