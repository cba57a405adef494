/*
 * Holds two doubles and an optional label set once through private setters, compares instances by
 * all three values, and renders the label when present, otherwise a fixed text for a zero pair or
 * the two numbers formatted with invariant culture.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A pair of values with an optional label
/// </summary>
internal sealed class Measurement
{
    private double _first;
    private double _second;
    private string _label;

    public Measurement(double first, double second, string label = null)
    {
        SetFirst(first);
        SetSecond(second);
        SetLabel(label);
    }

    public double GetFirst()
    {
        return _first;
    }

    private void SetFirst(double value)
    {
        _first = value;
    }

    public double GetSecond()
    {
        return _second;
    }

    private void SetSecond(double value)
    {
        _second = value;
    }

    public string GetLabel()
    {
        return _label;
    }

    private void SetLabel(string value)
    {
        _label = value;
    }

    public override bool Equals(object obj)
    {
        // Requires the exact runtime type, so the later cast cannot yield null; label comparison
        // is ordinal string equality, with two null labels counting as equal.
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }
        Measurement other = obj as Measurement;
        if (GetLabel() == other.GetLabel() && GetFirst() == other.GetFirst())
        {
            return GetSecond() == other.GetSecond();
        }
        return false;
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Mixes first, second, then label through the same multiply-and-add steps; unchecked
            // lets the products wrap on overflow instead of throwing.
            int hash = 316169270;
            hash = (hash + GetFirst().GetHashCode()) * -1521134295;
            hash = (hash + GetSecond().GetHashCode()) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(GetLabel());
            return hash;
        }
    }

    public override string ToString()
    {
        if (!string.IsNullOrEmpty(GetLabel()))
        {
            return GetLabel();
        }
        // Reached only when the label is null or empty.
        if (GetFirst() == 0d && GetSecond() == 0d)
        {
            return StringDecoder.DecodeString(1400921614);
        }
        return string.Format(CultureInfo.InvariantCulture, StringDecoder.DecodeString(1400921697), GetFirst(), GetSecond());
    }
}
