using System;

internal sealed class ConnectionEvent
{
	private int connectionId;

	private int domainId;

	private ConnectionOperation operation;

	private DateTimeOffset timestamp;

	private string description;

	public int ConnectionID
	{
		get
		{
			return connectionId;
		}
		set
		{
			connectionId = value;
		}
	}

	public int DomainID
	{
		get
		{
			return domainId;
		}
		set
		{
			domainId = value;
		}
	}

	public ConnectionOperation Operation
	{
		get
		{
			return operation;
		}
		set
		{
			operation = value;
		}
	}

	public DateTimeOffset Timestamp
	{
		get
		{
			return timestamp;
		}
		set
		{
			timestamp = value;
		}
	}

	public string TimestampString => Timestamp.ToString();

	public string Description
	{
		get
		{
			return description;
		}
		set
		{
			description = value;
		}
	}
}
