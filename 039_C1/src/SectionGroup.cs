/*
 * Holds an ordered list of rows, each a plain list of layout elements. AddRow appends an empty row
 * and returns it for filling.
 */
using System.Collections.Generic;

class SectionGroup
{
	public List<SectionGroup.SectionRow> Rows
	{
		get { return _rows; }
	}

	public SectionGroup.SectionRow AddRow()
	{
		var result = new SectionGroup.SectionRow();
		_rows.Add(result);
		return result;
	}
	List<SectionGroup.SectionRow> _rows = new List<SectionGroup.SectionRow>();

	public class SectionRow : List<LayoutElement>
	{
	}
}
