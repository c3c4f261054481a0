/*
 * Reads a report element as a sequence of typed child records, ended by the marker 254, and keeps
 * them in order in Children. The element's Measurements record is indexed by position: each
 * ReportElementBase child uses up one measurement in turn. GetChildInfo and GetChildren rely on
 * this to pair a child with its bounds.
 */
using System.Collections.Generic;
using System.Linq;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public abstract class ReportElementBase : RplRec
	{
		public const byte c_ReportElementEnd = 254;

		public ReportElementEnd End;
		public RplRecs Children = new RplRecs();

		protected abstract RecTable Table
		{
			get;
		}

		override protected void Read(RplReader rr)
		{
			while (rr.Eof == false)
			{
				byte type = rr.ReadByte();
				if (type == c_ReportElementEnd)
					break;

				RecTableItem rti;
				if (!Table.TryGetValue(type, out rti))
					throw new RplParsingException(RplStrings.KeyUnknownRec, type);

				RplRec r = rti.CreateMethod();
				r.RecType = type;
				r.ReadRec(rr);
				Children.Add(r);
				// Hook that lets subclasses capture a child as soon as it is read; ReportItem, for
				// example, keeps its properties from here.
				ChildReaded(rr, r);
			}

			// Running out of input before the end marker is a parsing error.
			if (rr.Eof)
				throw new RplParsingException();

			End = new ReportElementEnd();
			End.ReadRec(rr);
		}

		protected virtual void ChildReaded(RplReader rr, RplRec child)
        {
        }

		public ChildInfo GetChildInfo(byte recType)
		{
			Measurements ms = Children.FindByRecType(c_Measurements) as Measurements;
			if (ms == null)
				return null;

			// iMs counts the element children that come before the match. For example, a requested
			// child preceded by two element children and any number of other records gets
			// ms.Items[2]. Without a measurements record, the result is null.
			int iMs = 0;
			for(int i = 0; i < Children.Count;i++)
			{
				RplRec rec = Children[i];
				if (rec.RecType != recType)
				{
					if (rec is ReportElementBase)
						iMs++;
					continue;
				}

				ChildInfo ret = new ChildInfo();
				ret.Child = rec;
				ret.Measurement = ms.Items[iMs];
				return ret;
			}
			return null;
		}

		public IEnumerable<ChildInfo> GetChildren(params byte[] recTypes)
		{
			var ms = Children.FindByRecType(c_Measurements) as Measurements;
			if (ms == null)
				yield break;

			int iMs = 0;
			for(int i = 0; i < Children.Count; i++)
			{
				var rec = Children[i];
				if (recTypes.Any(a => a == rec.RecType) == false)
                {
                    if (rec is ReportElementBase)
                        iMs++;
                    continue;
                }

				yield return new ChildInfo() {Child = rec, Measurement = ms.Items[iMs] };

				// A matched element also uses up a measurement, so the children after it stay
				// aligned.
				if (rec is ReportElementBase)
					iMs++;
			}
		}
	}
}
