/*
 * Holds the bounds, z-order and state of one element. Read takes them in a fixed order: four
 * floats, an Int32 z-index, a state byte and an Int64 end offset.
 */
using System.Globalization;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class Measurement : RplRec
	{
		public float Left;
		public float Top;
		public float Width;
		public float Height;
		public int ZIndex;
		public ItemState State;
		public long ReportElemntEndOffset;

		/// <summary>
		/// A shared instance that is never read, so every field keeps its zero value.
		/// </summary>
		public static readonly Measurement Empty = new Measurement();

		override protected void Read(RplReader rr)
		{
			Left = rr.ReadFloat();
			Top = rr.ReadFloat();
			Width = rr.ReadFloat();
			Height = rr.ReadFloat();
			ZIndex = rr.ReadInt32();
			State = (ItemState)rr.ReadByte();
			ReportElemntEndOffset = rr.ReadInt64();
		}

		/// <summary>
		/// Formats with the invariant culture so the numbers look the same under any locale. ZIndex
		/// and the end offset are not included.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Bounds = [{0}, {1}, {2}, {3}], State={4}",
				Left.ToString(CultureInfo.InvariantCulture),
				Top.ToString(CultureInfo.InvariantCulture),
				Width.ToString(CultureInfo.InvariantCulture),
				Height.ToString(CultureInfo.InvariantCulture),
				State.ToString());
		}
    }
}
