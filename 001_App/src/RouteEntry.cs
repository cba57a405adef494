/*
 * Holds a route as dotted strings, with value equality over all three fields, and converts the
 * dotted mask to a prefix length for display.
 */
using System;

sealed class RouteEntry
{
    public string Destination;
    public string Source;
    public string Mask;

    public RouteEntry(string destination, string source, string mask) {
        Destination = destination;
        Source = source;
        Mask = mask;
    }

    public override string ToString() {
        int bits = 0;
        string plen = "/0";
        try {
            bits = ToPrefixLength();
            plen = bits.ToString();
        }
        catch { }
        return String.Format("{0}/{1} -> {2}/{3}", Destination, plen, Source, plen);
    }

    public override bool Equals(object obj) {
        if (obj == null || GetType() != obj.GetType()) return false;
        RouteEntry other = obj as RouteEntry;
        if (Destination == other.Destination && Source == other.Source && Mask == other.Mask) return true;
        return false;
    }

    public override int GetHashCode() {
        int hash = 91;
        hash = (hash + Destination.GetHashCode()) * 7;
        hash = (hash + Source.GetHashCode()) * 7;
        hash = (hash + Mask.GetHashCode());
        return hash;
    }

    public int ToPrefixLength() {
        bool octetfound = false;
        int bits = 0;
        string[] octets = Mask.Split('.');
        foreach (string o in octets) {
            int x = -1;
            try {
                x = Int32.Parse(o);
            }
            catch {
                throw new System.ArgumentException(o + " is invalid.");
            }
            if (x > 255 || x < 0)
                throw new System.ArgumentException(o + " is invalid.");
            if (x == 255) {
                if (octetfound) 
                    throw new System.ArgumentException("Convergence of ones is required.");
                bits += 8;
            }
            else {
                if (octetfound && o != "0")
                    throw new System.ArgumentException("Convergence of ones is required.");
                octetfound = true;

                int xx = 0;
                int b = 7;
                // Adds bit values from the top down until the sum equals x. A value that is not a
                // run of leading ones, such as 5, passes bit 0 without matching and throws.
                while (xx != x) {
                    if (b < 0) throw new System.ArgumentException("Convergence of ones is required.");
                    xx += (int)System.Math.Pow(2, b);
                    b--; bits++;
                }
            }
        }
        return bits;
    }
}
