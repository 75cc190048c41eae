/*
 * Wraps a Guid as an id compared with == and !=; ToString gives the 36-character form that
 * Guid.Parse reads back.
 */
using System;

public struct NetUid
{
	public Guid guid;

	public NetUid(Guid guid)
	{
		this.guid = guid;
	}

	public NetUid(string text)
	{
		guid = Guid.Parse(text);
	}

	public override string ToString()
	{
		return guid.ToString();
	}

	public static bool operator ==(NetUid a, NetUid b)
	{
		return a.guid == b.guid;
	}

	public static bool operator !=(NetUid a, NetUid b)
	{
		return a.guid != b.guid;
	}
}
