using System.Collections.Generic;

/// <summary>
/// The key equality of KeyStore: two messages are the same when they come from the same sender
/// (the group id) under the same message id (which KeyStore passes as the expected length).
/// </summary>
internal sealed class KeyComparer : IEqualityComparer<ChunkedMessage>
{
    public bool Equals(ChunkedMessage x, ChunkedMessage y)
    {
        if (x == null || y == null)
        {
            return x == y;
        }
        return x.GetGroupId() == y.GetGroupId() && x.GetExpectedLength() == y.GetExpectedLength();
    }

    public int GetHashCode(ChunkedMessage message)
    {
        return message.GetGroupId().GetHashCode() ^ message.GetExpectedLength().GetHashCode();
    }
}
