using System.Collections.Generic;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	/// <summary>
	/// Fixed order instead of a table loop: an optional start PageLayout, any number of Sections,
	/// optional Measurements, an optional end PageLayout, then the end marker.
	/// </summary>
	public class PageContent_10_6 : PageContentBase
	{
		public const byte c_PageLayout = 3; // 
		public const byte c_Section = 21; // SectionHeader

		public PageLayout PageLayoutStart;
		public Measurements Measurements;
		public List<Section> Sections = new List<Section>();
		public PageLayout PageLayoutEnd;

		protected override void Read(RplReader rr)
		{
			byte type = rr.b();

			// 1) PageLayout StartLayout
			if (type == c_PageLayout)
			{
				PageLayoutStart = new PageLayout();
				PageLayoutStart.RecType = type;
				PageLayoutStart.ReadRec(rr);
				// Children is filled alongside the typed fields so that GetChildren and
				// GetChildInfo can still find Measurements.
				Children.Add(PageLayoutStart);
			}

			// 2) Sections
			while (rr.Eof == false)
			{
				// The first byte that is not a Section ends the loop and stays in type for the
				// optional steps below.
				type = rr.b();
				if (type != c_Section)
					break;

				Section section = new Section();
				section.RecType = type;
				section.ReadRec(rr);
				Sections.Add(section);
				Children.Add(section);
			}

			// 3) Measurement
			if (type == RplReader.c_RetypeFlag || type == RplReader.c_Measurements)
			{
				if (type == RplReader.c_RetypeFlag)
				{
					type = rr.b();
					if (type != RplReader.c_Measurements)
						throw new RplParsingException();
				}
				Measurements = new Measurements();
				Measurements.RecType = type;
				Measurements.ReadRec(rr);
				Children.Add(Measurements);

				// Each optional step that matches reads the next type byte, so the later checks
				// see it.
				type = rr.b();
			}

			// 4) PageLayout EndLayout
			if (type == c_PageLayout) // PageLayout
			{
				PageLayoutEnd = new PageLayout();
				PageLayoutEnd.RecType = type;
				PageLayoutEnd.ReadRec(rr);
				Children.Add(PageLayoutEnd);

				type = rr.b();
			}

			// Any other byte here means a record that is out of place or out of order.
			if (type != c_ReportElementEnd)
				throw new RplParsingException();

			End = new ReportElementEnd();
			End.ReadRec(rr);
		}

		protected override RecTable Table
		{
			get 
			{
				return null; // there is no children records!
			}
		}
	}
}
