/// <summary>
/// Pairs a Name with a Token, and two pairs are equal when both strings match. Equals reuses the ==
/// operator, and GetHashCode falls back to the struct's default hash.
/// </summary>
internal struct NamePair
{
    public string Name;
    public string Token;

    public static bool operator ==(NamePair left, NamePair right)
    {
        return left.Name == right.Name && left.Token == right.Token;
    }
    public static bool operator !=(NamePair left, NamePair right)
    {
        return !(left == right);
    }
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        return obj is NamePair other && this == other;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
