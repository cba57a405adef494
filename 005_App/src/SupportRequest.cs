using System;

public sealed class SupportRequest
{
    private DateTimeOffset? openingDate;

    private string requestName;

    private string requestContactInfo;

    private string requestDescription;

    public DateTimeOffset? OpeningDate
    {
        get
        {
            return openingDate;
        }
        set
        {
            openingDate = value;
        }
    }

    public string RequestName
    {
        get
        {
            return requestName;
        }
        set
        {
            requestName = value;
        }
    }

    public string RequestContactInfo
    {
        get
        {
            return requestContactInfo;
        }
        set
        {
            requestContactInfo = value;
        }
    }

    public string RequestDescription
    {
        get
        {
            return requestDescription;
        }
        set
        {
            requestDescription = value;
        }
    }
}
