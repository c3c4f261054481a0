/*
 * Pairs an integer index with a long offset, both fixed at construction, plus a Flagged marker
 * that callers can set later.
 */
using System;

class OffsetRecord
{
	private int index;
	private long offset;
	private bool flagged;

	internal OffsetRecord(int index, long offset)
	{
		this.Offset = offset;
		this.Index = index;
	} 
	public int Index
	{
		get
		{
			return index;
		}

		private set
		{
			this.index = value;
		}
	}

	public long Offset
	{
		get
		{
			return offset;
		}

		private set
		{
			this.offset = value;
		}
	}

	public bool Flagged
	{
		get
		{
			return flagged;
		}

		set
		{
			this.flagged = value;
		}
	}
}
