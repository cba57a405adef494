/// <summary>The answer of MessageDialogs' Allow/Deny questions (ShowChoice, ShowYesNo).</summary>
internal enum DialogChoice
{
    Allow,
    Deny,
    Cancel,
}
