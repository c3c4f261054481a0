/*
 * Value-type key of three integers that compares field by field, usable as a dictionary or set
 * key.
 */
using System;

internal struct TripleKey : IEquatable<TripleKey>
{
	public int First;

	public int Second;

	public int Third;

	public bool Equals(TripleKey other)
	{
		return this.First == other.First && this.Second == other.Second && this.Third == other.Third;
	}

	public override int GetHashCode()
	{
		// XOR ignores field order, so (1,2,3) and (3,2,1) both hash to 0; Equals still tells them
		// apart.
		return this.First ^ this.Second ^ this.Third;
	}

	public override bool Equals(object obj)
	{
		return obj is TripleKey && this.Equals((TripleKey)obj);
	}

	public static bool operator ==(TripleKey v1, TripleKey v2)
	{
		return v1.Equals(v2);
	}

	public static bool operator !=(TripleKey v1, TripleKey v2)
	{
		return !v1.Equals(v2);
	}
}
