using System;

/// <summary>
/// What PeerRegistry knows of one peer: when its last message came and whether one of them closed the peer. A peer that stays silent past
/// <see cref="ExpiryTime"/> is expired.
/// </summary>
internal sealed class PeerEntry
{
	public static readonly TimeSpan ExpiryTime = TimeSpan.FromSeconds(30.0);

	private readonly RegistryBase _registry;
	private readonly ushort _peerId;
	private DateTime _lastSeen;
	private bool _finished;

	public PeerEntry(RegistryBase registry, ushort peerId)
	{
		_registry = registry;
		_peerId = peerId;
		_lastSeen = DateTime.UtcNow;
	}

	public ushort GetPeerId()
	{
		return _peerId;
	}

	public void Apply(PeerMessage message)
	{
		_lastSeen = message.GetReceivedAt();
		if (message.IsFinal())
			_finished = true;
	}

	public bool IsFinished()
	{
		return _finished;
	}

	public bool IsExpired()
	{
		return DateTime.UtcNow - _lastSeen > ExpiryTime;
	}
}

/// <summary>A message from one peer: its id, when it came, and whether it is the peer's last.</summary>
internal sealed class PeerMessage
{
	private readonly ushort _peerId;
	private readonly bool _final;
	private readonly DateTime _receivedAt;

	public PeerMessage(ushort peerId, bool final)
		: this(peerId, final, DateTime.UtcNow)
	{
	}

	public PeerMessage(ushort peerId, bool final, DateTime receivedAt)
	{
		_peerId = peerId;
		_final = final;
		_receivedAt = receivedAt;
	}

	public ushort GetPeerId()
	{
		return _peerId;
	}

	public bool IsFinal()
	{
		return _final;
	}

	public DateTime GetReceivedAt()
	{
		return _receivedAt;
	}
}

/// <summary>A registry of per-peer state that can be switched off (PeerRegistry).</summary>
internal interface RegistryBase
{
	bool IsEnabled();
	void SetEnabled(bool enabled);
}
