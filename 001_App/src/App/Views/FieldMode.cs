namespace App.Views
{
    /// <summary>The box SecretInputDialog shows: plain text, or a password box that hides what is typed.</summary>
    internal enum FieldMode
    {
        PlainText,
        Password,
    }
}
