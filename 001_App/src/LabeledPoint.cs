/*
 * Holds a point of two coordinates with an optional caption that cannot change after construction,
 * gives it value equality over all three fields, and builds a display string that prefers the
 * caption.
 */
using System.Collections.Generic;
using System.Globalization;

internal sealed class LabeledPoint
{
    private double x;
    private double y;
    private string caption;
    /// <summary>
    /// Latitude is stored as x and longitude as y, and name may stay null.
    /// </summary>
    public LabeledPoint(double latitude, double longitude, string name = null)
    {
        SetX(latitude);
        SetY(longitude);
        SetCaption(name);
    }
    public double GetX() {
        return x;
    }

    private void SetX(double value)
    {
        x = value;
    }

    public double GetY()
    {
        return y;
    }

    private void SetY(double value)
    {
        y = value;
    }

    public string GetCaption()
    {
        return caption;
    }

    private void SetCaption(string value)
    {
        this.caption = value;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        LabeledPoint location = (LabeledPoint)obj;

        // Captions compare by string value, so a null caption matches only another null caption,
        // and the coordinates must then be exactly equal.
        if (GetCaption() == location.GetCaption())
        {
            return GetX() == location.GetX() && GetY() == location.GetY();
        }

        return false;
    }

    public override int GetHashCode()
    {
        int hashCode = 316169270;
        // Mixes x, y and caption in that order, so equal points give equal hashes, and a null
        // caption hashes without throwing.
        hashCode = (hashCode + GetX().GetHashCode()) * -1521134295;
        hashCode =
            (hashCode + GetY().GetHashCode()) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(GetCaption());
        return hashCode;
    }

    public override string ToString()
    {
        // A null or empty caption falls back to a fixed resource text when both coordinates are
        // zero, and otherwise to the coordinates formatted with invariant culture, so the decimal
        // separator stays the same in every locale.
        return !(string.IsNullOrEmpty(GetCaption())) ? GetCaption()
            : (this.GetX() == 0 && this.GetY() == 0) ? ResourceStrings.blv(739789807)
            : string.Format(CultureInfo.InvariantCulture, ResourceStrings.blv(739789702), GetX(), GetY());
    }
}
