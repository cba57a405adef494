using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed class TimeWithOffset : IComparable, IEquatable<TimeWithOffset>
{
	public DateTime Moment;

	public TimeSpan Offset;

	public TimeWithOffset()
	{
	}

	public TimeWithOffset(DateTime moment, TimeSpan offset)
	{
		Moment = moment;
		Offset = offset;
	}

	public TimeWithOffset(DateTimeOffset value)
	{
		Moment = value.DateTime;
		Offset = value.Offset;
	}

	/// <summary>The moment and the offset under the names the server hub's connection records read them by.</summary>
	public DateTime TimeStamp => Moment;

	public TimeSpan TimeZoneBias => Offset;

	/// <summary>The moment under the name the device record (RemoteDevice) reads it by.</summary>
	public DateTime Time => Moment;

	public int CompareTo(object obj)
	{
		if (obj == null)
		{
			return 1;
		}
		if (!(obj is TimeWithOffset))
		{
			throw new ArgumentException(StringDecoder.DecodeString(1400907556));
		}
		TimeWithOffset other = obj as TimeWithOffset;
		if (Moment + Offset > other.Moment + other.Offset)
		{
			return 1;
		}
		if (Moment + Offset < other.Moment + other.Offset)
		{
			return -1;
		}
		return 0;
	}

	public override bool Equals(object obj)
	{
		if (obj == null || GetType() != obj.GetType())
		{
			return false;
		}
		return Equals((TimeWithOffset)obj);
	}

	public bool Equals(TimeWithOffset other)
	{
		if (other != null && Moment == other.Moment)
		{
			return Offset.Equals(other.Offset);
		}
		return false;
	}

	public override int GetHashCode()
	{
		return (-1123959798 + Moment.GetHashCode()) * -1521134295 + Offset.GetHashCode();
	}

	public static bool operator ==(TimeWithOffset left, TimeWithOffset right)
	{
		return EqualityComparer<TimeWithOffset>.Default.Equals(left, right);
	}

	public static bool operator !=(TimeWithOffset left, TimeWithOffset right)
	{
		return !(left == right);
	}

	public override string ToString()
	{
		string format = ((Offset < TimeSpan.Zero) ? StringDecoder.DecodeString(1400907637) : string.Empty) + StringDecoder.DecodeString(1400907618);
		return Moment.ToString() + StringDecoder.DecodeString(1400903296) + Offset.ToString(format);
	}
}
