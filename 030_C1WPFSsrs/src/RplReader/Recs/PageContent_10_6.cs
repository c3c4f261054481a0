/*
 * Reads sectioned page content in a fixed order instead of through a lookup table: an optional
 * start layout, any number of sections, optional measurements, an optional end layout, and then
 * the required element end marker. Each part is stored in its own field and also appended to
 * Children, so the generic child lookups of the base class still find it.
 */
using System.Collections.Generic;

namespace C1.WPF.Ssrs.RplReader.Recs
{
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
			// One byte of lookahead is kept in type. Each step consumes its own record and then
			// reads the next byte for the steps that follow.
			byte type = rr.ReadByte();

			// 1) PageLayout StartLayout
			if (type == c_PageLayout)
			{
				PageLayoutStart = new PageLayout();
				PageLayoutStart.RecType = type;
				PageLayoutStart.ReadRec(rr);
				Children.Add(PageLayoutStart);
				type = rr.ReadByte();
			}

			// 2) Sections
			// The first byte that is not a Section ends the loop and stays in type for the
			// optional steps below.
			while (type == c_Section)
			{
				Section section = new Section();
				section.RecType = type;
				section.ReadRec(rr);
				Sections.Add(section);
				Children.Add(section);
				type = rr.ReadByte();
			}

			// 3) Measurement
			if (type == c_RetypeFlag || type == c_Measurements)
			{
				// The measurements may be preceded by the end flag byte, which must then be
				// followed by the measurements type byte. Otherwise parsing fails.
				if (type == c_RetypeFlag)
				{
					type = rr.ReadByte();
					if (type != c_Measurements)
						throw new RplParsingException();
				}
				Measurements = new Measurements();
				Measurements.RecType = type;
				Measurements.ReadRec(rr);
				Children.Add(Measurements);

				type = rr.ReadByte();
			}

			// 4) PageLayout EndLayout
			if (type == c_PageLayout) // PageLayout
			{
				PageLayoutEnd = new PageLayout();
				PageLayoutEnd.RecType = type;
				PageLayoutEnd.ReadRec(rr);
				Children.Add(PageLayoutEnd);

				type = rr.ReadByte();
			}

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
