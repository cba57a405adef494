/*
 * A plain data holder whose ToString builds a one-line text from fixed labels and each field in
 * declaration order.
 */
using ControlCenterSDK;
using System;
using System.Net.NetworkInformation;

sealed class RuleSnapshot
{
    public int Id;
    public ClientRole Owner;
    public string Label;
    public EncapsulationType Mode;
    public int Weight;
    public int Flags;
    public string Comment;
    public override string ToString()
    {
        // A null Label or Comment adds nothing, since string concatenation treats null as empty.
        return StringDecoder.DecodeString(1400909357) + Id.ToString()
            + StringDecoder.DecodeString(1400909325) + Owner.ToString()
            + StringDecoder.DecodeString(1400909437) + Label
            + StringDecoder.DecodeString(1400909392) + Mode.ToString()
            + StringDecoder.DecodeString(1400909384) + Weight.ToString()
            + StringDecoder.DecodeString(1400908193) + Flags.ToString()
            + StringDecoder.DecodeString(1400908191) + Comment
            + StringDecoder.DecodeString(1400906154);
    }

}
