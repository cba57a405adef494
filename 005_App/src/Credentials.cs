public sealed class Credentials
{
    private readonly string userName;

    private readonly string domain;

    private readonly string password;

    public Credentials(string userName, string domain, string password)
    {
        this.userName = userName;
        this.domain = domain;
        this.password = password;
    }

    public string GetUserName()
    {
        return userName;
    }

    public string GetDomain()
    {
        return domain;
    }

    public string Password
    {
        get
        {
            return password;
        }
    }

    public bool HasDomain()
    {
        return !string.IsNullOrEmpty(GetDomain());
    }
}
