/*
 * Orders report elements for Sort: vertically overlapping elements by ZOrder, then all by Y, then
 * higher alignment value first, then X.
 */
using System.Collections;

internal class ElementComparer : IComparer
{
	public int Compare(object a, object b)
	{
		ReportElement first = (ReportElement)a;
		ReportElement second = (ReportElement)b;
		int result = 0;
		if ((first.Y >= second.Y && first.Y <= second.Y + second.Height) || (second.Y >= first.Y && second.Y <= first.Y + first.Height))
		{
			result = first.ZOrder - second.ZOrder;
			if (result != 0)
			{
				return result;
			}
		}
		// Y is compared in hundredths and truncated, so 1.234 against 1.23 gives 0 and falls
		// through to alignment.
		result = (int)(first.Y * 100f - second.Y * 100f);
		if (result != 0)
		{
			return result;
		}
		result = (int)second.Alignment - (int)first.Alignment;
		if (result != 0)
		{
			return result;
		}
		return (int)(first.X * 100f - second.X * 100f);
	}
}
