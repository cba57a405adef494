/// <summary>
/// Holds a string fixed at construction and exposes it read-only; null is accepted.
/// </summary>
public sealed class TextValue
{
    private readonly string text;

    public TextValue(string text)
    {
        this.text = text;
    }

    public string Text
    {
        get
        {
            return text;
        }
    }
}
