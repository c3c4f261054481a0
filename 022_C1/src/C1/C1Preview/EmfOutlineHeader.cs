/*
 * Holds one outline entry: its page index, its nesting level, its text and a rectangle, each of
 * which can be read and replaced.
 */
using System.Drawing;

namespace C1.C1Preview
{
	public class EmfOutlineHeader
	{
		int pageIndex;
		int level;

		/// <summary>
		/// These start as empty values, but the only constructor overwrites them, null text
		/// included.
		/// </summary>
		string text = string.Empty;
		RectangleF rect = RectangleF.Empty;

		public EmfOutlineHeader(int pageIdx, int level, string text, RectangleF rect)
		{
			this.pageIndex = pageIdx;
			this.level = level;
			this.text = text;
			this.rect = rect;
		}
		public int PageIdx { get { return pageIndex; } set { pageIndex = value; } }
		public int Level { get { return level; } set { level = value; } }
		public string Text { get { return text; } set { text = value; } }
		public RectangleF Rectangle { get { return rect; } set { rect = value; } }
	}
}
