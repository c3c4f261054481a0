namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class ReportElementEnd : RplRec
	{
		public long RecOffset; // Document Offset
		public long Offset;	// Report element offset

		protected override void Read(RplReader rr)
		{
			// The end marker byte has already been consumed, so one is subtracted to point at it.
			RecOffset = rr.Offset - 1; // record type is includes RecOffset
			Offset = rr.ReadInt64();

			// The record must close with a retype flag byte.
			if (rr.ReadByte() != c_RetypeFlag)
				throw new RplParsingException();
		}
	}
}
