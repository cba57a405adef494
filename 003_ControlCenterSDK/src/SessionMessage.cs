using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed class SessionMessage
{
	public SessionRecord2 Session;

	public byte[] Payload;

	public SessionMessage()
	{
		this.Session = default(SessionRecord2);
		this.Session.ent = 636490665;
	}

	public SessionMessage(SessionMessage source)
	{
		this.Session = default(SessionRecord2);
		if (source.Session.enu != null)
		{
			this.Session.enu = new byte[source.Session.enu.Length];
			Array.Copy((Array)source.Session.enu, (Array)this.Session.enu, source.Session.enu.Length);
		}
		if (source.Session.env != null)
		{
			this.Session.env = new byte[source.Session.env.Length];
			Array.Copy((Array)source.Session.env, (Array)this.Session.env, source.Session.env.Length);
		}
		this.Session.enz = source.Session.enz;
		this.Session.eny = source.Session.eny;
		this.Session.enw = source.Session.enw;
		this.Session.enx = source.Session.enx;
		this.Session.ent = 636490665;
		if (source.Session.enz > 0)
		{
			this.Payload = new byte[source.Session.enz];
			Array.Copy((Array)source.Payload, (Array)this.Payload, source.Session.enz);
			return;
		}
		this.Payload = null;
	}

	public SessionMessage(MessageType type, byte[] payload)
	{
		this.Payload = payload;
		this.Session = default(SessionRecord2);
		this.Session.eny = type;
		this.Session.ent = 636490665;
		this.Session.enz = ((this.Payload != null) ? this.Payload.Length : 0);
	}

	public SessionMessage(byte[] first, byte[] second, MessageType type, byte[] payload)
	{
		this.Payload = payload;
		this.Session = default(SessionRecord2);
		this.Session.enu = first;
		this.Session.env = second;
		this.Session.eny = type;
		this.Session.ent = 636490665;
		this.Session.enz = ((this.Payload != null) ? this.Payload.Length : 0);
		this.Session.enw = 1;
		this.Session.enx = 1;
	}
}
