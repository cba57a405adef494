/*
 * Treats two DeviceIdentity values as equal when both GetId and GetSerial match, and hashes by XOR
 * of those two hashes to stay consistent with that equality.
 */
using System.Collections.Generic;

internal sealed class IdentityComparer : IEqualityComparer<DeviceIdentity>
{
    public bool Equals(DeviceIdentity x, DeviceIdentity y)
    {
        if(x.GetId() != y.GetId())
            return false;
        return x.GetSerial() == y.GetSerial();
    }

    public int GetHashCode(DeviceIdentity identity)
    {
        return identity.GetId().GetHashCode() ^ identity.GetSerial().GetHashCode();
    }
}
