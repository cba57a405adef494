/// <summary>
/// Holds an address, a label and a dotted mask as strings; Equals and GetHashCode use all three,
/// and only the mask feeds PrefixLength.
/// </summary>
internal sealed class NetworkRange {
    public string Address;
    public string Label;
    public string Mask;
    public NetworkRange(string address, string label, string mask) {
        Address = address;
        Label = label;
        Mask = mask;
    }
    public override string ToString() {
        int prefixLength;
        // This decoded fallback is kept whenever PrefixLength throws, because the empty catch
        // swallows the error, so a bad mask still yields text.
        string prefixText = StringDecoder.DecodeString(1400934938);
        try {
            prefixLength = PrefixLength();
            string text = prefixLength.ToString();
            prefixText = text;
        } catch {
        }
        // prefixText fills both the second and the fourth format argument.
        return System.String.Format(StringDecoder.DecodeString(1400934915), Address, prefixText, Label, prefixText);
    }
    public override bool Equals(object obj) {
        if (obj == null || GetType() != obj.GetType()) {
            return false;
        }
        NetworkRange other = obj as NetworkRange;
        if ((Address == other.Address) && (Label == other.Label) && (Mask == other.Mask)) {
            return true;
        }
        return false;
    }
    public override int GetHashCode() {
        // A null Address, Label or Mask throws NullReferenceException here.
        int hash = 91;
        hash = (hash + Address.GetHashCode()) * 7;
        hash = (hash + Label.GetHashCode()) * 7;
        hash = hash + Mask.GetHashCode();
        return hash;
    }
    /// <summary>
    /// Counts leading one bits octet by octet, rejecting masks whose ones do not form one run.
    /// </summary>
    public int PrefixLength() {
        bool partialSeen;
        int length = 0;
        string[] octets = Mask.Split(new char[] {'.'});
        partialSeen = false;
        int value, bit, sum;
        foreach (string octet in octets) {
            value = -1;
            try {
                value = int.Parse(octet);
            } catch {
                throw new System.ArgumentException(octet + StringDecoder.DecodeString(1400935035));
            }
            if (value > 255 || value < 0) {
                throw new System.ArgumentException(octet + StringDecoder.DecodeString(1400935035));
            }
            // Each 255 octet adds 8, but only while no partial octet has been seen.
            if (value == 255) {
                if (partialSeen) {
                    throw new System.ArgumentException(StringDecoder.DecodeString(1400934996));
                }
                length += 8;
            } else {
                // After the first non-255 octet, any later octet must equal the decoded string or
                // the mask is rejected.
                if ((partialSeen) && (octet != StringDecoder.DecodeString(1400899129))) {
                    throw new System.ArgumentException(StringDecoder.DecodeString(1400934996));
                }
                partialSeen = true;
                sum = 0;
                bit = 7;
                // Adds 128, 64, 32 and so on, one per step, until the sum equals the value; 224
                // ends after three steps, so "255.255.224" gives 8+8+3 = 19, while 200 never
                // matches and throws once all eight bits are used.
                while (sum != value) {
                    if (bit < 0) {
                        throw new System.ArgumentException(StringDecoder.DecodeString(1400934996));
                    }
                    sum += (int) System.Math.Pow(2, bit);
                    bit--;
                    length++;
                }
            }
        }
        return length;
    }
}
