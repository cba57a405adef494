/*
 * Keeps one PeerEntry per ushort peer id and feeds each PeerMessage to it. ApplyMessage holds one
 * lock while it updates or creates the message's entry, removes and returns the entries that
 * report finished, and then drops those that report expired without returning them. The returned
 * list is null rather than empty when nothing finished.
 */
using System.Collections.Generic;

internal sealed class PeerRegistry : RegistryBase
{
    private bool _enabled;
    private object _padlock;
    private Dictionary<ushort, PeerEntry> _peers;

    public PeerRegistry()
    {
        _padlock = new object();
        _peers = new Dictionary<ushort, PeerEntry>();
        // Enabled is true after construction; the flag is read and written without the lock.
        SetEnabled(true);
    }

    public bool IsEnabled()
    {
        return _enabled;
    }

    public void SetEnabled(bool enabled)
    {
        _enabled = enabled;
    }

    public List<PeerEntry> ApplyMessage(PeerMessage message)
    {
        List<PeerEntry> finished;
        lock (_padlock)
        {
            UpdatePeer(message);
            finished = TakeFinishedPeers();
            RemoveExpiredPeers();
        }
        return finished;
    }

    private void UpdatePeer(PeerMessage message)
    {
        PeerEntry entry = GetOrAddPeer(message.GetPeerId());
        entry.Apply(message);
    }

    private List<PeerEntry> TakeFinishedPeers()
    {
        List<PeerEntry> finished = null;
        // Matches are gathered first and removed in a second loop, because removing from a
        // Dictionary while enumerating it throws.
        foreach (KeyValuePair<ushort, PeerEntry> pair in _peers)
        {
            if (!pair.Value.IsFinished())
                continue;

            if (finished == null)
                finished = new List<PeerEntry>();
            finished.Add(pair.Value);
        }

        if (finished != null)
        {
            foreach (PeerEntry entry in finished)
                _peers.Remove(entry.GetPeerId());
        }

        return finished;
    }

    private void RemoveExpiredPeers()
    {
        // Same two-pass removal, but expired entries are discarded silently, unlike finished ones.
        List<ushort> expired = null;
        foreach (KeyValuePair<ushort, PeerEntry> pair in _peers)
        {
            if (!pair.Value.IsExpired())
                continue;

            if (expired == null)
                expired = new List<ushort>();
            expired.Add(pair.Key);
        }

        if (expired != null)
        {
            foreach (ushort id in expired)
                _peers.Remove(id);
        }
    }

    private PeerEntry GetOrAddPeer(ushort id)
    {
        PeerEntry entry = null;
        if (!_peers.TryGetValue(id, out entry))
        {
            // A new entry gets a back-reference to this registry along with its id.
            entry = new PeerEntry(this, id);
            _peers[id] = entry;
        }
        return entry;
    }
}
