/*
 * Reads a length-prefixed block of raw image bytes into Data.
 */
using System;
using System.IO;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class DynamicImageData : RplRec
	{
		public byte[] Data;

		override protected void Read(RplReader rr)
		{
			int cnt = rr.ReadInt32();
			if (cnt < 0)
				throw new RplParsingException();

			// A payload of up to 81920 bytes is read in one call. A larger one is read in pieces
			// of at most that size: 200000 bytes, for example, is read as 81920 + 81920 + 36240. A
			// short piece or an early end of input aborts parsing.
			const int chunkSize = 81920;
			if (cnt <= chunkSize)
			{
				Data = rr.ReadBytes(cnt);
				return;
			}

			using (MemoryStream ms = new MemoryStream())
			{
				int remaining = cnt;
				while (remaining > 0)
				{
					if (rr.Eof)
						throw new RplParsingException();

					int len = Math.Min(remaining, chunkSize);
					byte[] chunk = rr.ReadBytes(len);
					if (chunk == null || chunk.Length != len)
						throw new RplParsingException();

					ms.Write(chunk, 0, chunk.Length);
					remaining -= len;
				}
				Data = ms.ToArray();
			}
		}
	}
}
