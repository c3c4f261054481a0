/*
 * Fills a font table entry from a FontReader: two reads build a Size2D, then Flags and Mode
 * follow, and only Flags can be read from outside.
 */
using System;

internal class SizeInfoPacket : FontTable
{
	private Size2D size;
	private byte flags;
	private byte mode;

	private Size2D Size
	{
		get
		{
			return size;
		}
		set
		{
			size = value;
		}
	}

	public byte Flags
	{
		get
		{
			return flags;
		}
		private set
		{
			flags = value;
		}
	}

	private byte Mode
	{
		get
		{
			return mode;
		}
		set
		{
			mode = value;
		}
	}

	public SizeInfoPacket() : base(0L)
	{
	}

	public override void ReadFrom(FontReader reader)
	{
		// The reads consume the stream in order (width, height, flags, mode), so reordering them
		// would put values into the wrong fields.
		ushort width = reader.m();
		ushort height = reader.m();
		Size = new Size2D(width, height);
		Flags = reader.m();
		Mode = reader.p();
	}
}
