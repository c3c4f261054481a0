/*
 * Reads a section, a report element whose children may be section properties, a body area, a page
 * header or footer, nested sections and measurements. Its reader matches the base element reader,
 * except that it accepts the end flag byte as a prefix to a measurements record.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class Section : ReportElementBase
	{
		public const byte c_SectionProperties = 0x16;
		public const byte c_BodyAreaElement = 20;
		public const byte c_PageFooterElement = 5;
		public const byte c_PageHeaderElement = 4;
		public const byte c_Section = 21; // SectionHeader

		public static readonly RecTable ChildTable;

		static Section()
		{
			ChildTable = new RecTable();

			ChildTable.Add(c_SectionProperties, () => new SectionProperties());
			ChildTable.Add(c_BodyAreaElement, () => new BodyAreaElement());
			ChildTable.Add(c_PageFooterElement, () => new PageFooterElement());
			ChildTable.Add(c_PageHeaderElement, () => new PageHeaderElement());
			ChildTable.Add(c_Measurements, () => new Measurements());
			ChildTable.Add(c_Section, () => new Section());
		}

		protected override RecTable Table
		{
			get
			{
				return ChildTable;
			}
		}

		protected override void Read(RplReader rr)
		{
			while (rr.Eof == false)
			{
				byte type = rr.ReadByte();
				if (type == c_ReportElementEnd)
					break;

				// The flag must be followed by the measurements type byte. The flag itself is
				// dropped, and the record is read as measurements.
				if (type == c_RetypeFlag)
				{
					type = rr.ReadByte();
					if (type != c_Measurements)
						throw new RplParsingException();
				}

				RecTableItem rti;
				if (!Table.TryGetValue(type, out rti))
					throw new RplParsingException(RplStrings.KeyUnknownRec, type);

				RplRec r = rti.CreateMethod();
				r.RecType = type;
				r.ReadRec(rr);
				Children.Add(r);
				ChildReaded(rr, r);
			}

			// Input that ends before the 254 marker is a parsing error.
			if (rr.Eof)
				throw new RplParsingException();

			End = new ReportElementEnd();
			End.ReadRec(rr);
		}

	}
}
