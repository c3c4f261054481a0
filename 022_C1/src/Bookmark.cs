/*
 * Represents one outline entry and writes it as a PDF outline item dictionary.
 * Outline.WriteOutline sorts the bookmarks with CompareTo, builds SortedOutline and writes the
 * root before calling WriteBookmark, so these methods must run in that order. FindRelative finds
 * the parent, siblings, first and last child and the descendant count by scanning the flat sorted
 * list by Level. WriteLink turns those positions into references by taking the bookmark at sorted
 * position i to have object number Outline.ObjectNumber + 1 + i.
 */
using System;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
internal class Bookmark : IComparable
{
  /// <summary>
  /// The counter is shared by every bookmark in the process, so each bookmark gets a distinct
  /// CreationOrder.
  /// </summary>
  private static int nextCreationOrder;
  internal int ObjectNumber;
  internal int CreationOrder;
  internal Bookmark LastAtLevel;
  internal bool IsOpen;
  private System.String title;
  private int level;
  private PdfPage page;
  private double top;

  internal Bookmark(System.String title, int level, PdfPage page, double top, bool isOpen)
  {
    this.Title = title;
    this.Level = level;
    this.Page = page;
    this.Top = top;
    this.IsOpen = isOpen;
    this.CreationOrder = Bookmark.nextCreationOrder++;
  }

  public System.String Title
  {
    get => this.title;
    set => this.title = value;
  }

  public int Level
  {
    get => this.level;
    set => this.level = value;
  }

  public PdfPage Page
  {
    get => this.page;
    set => this.page = value;
  }

  public double Top
  {
    get => this.top;
    set => this.top = value;
  }

  /// <summary>
  /// This is -1 when there is no page or the page has no writer; a page missing from the writer's
  /// list also gives -1 through IndexOf.
  /// </summary>
  public int PageIndex => this.Page == null || this.Page.Writer == null ? -1 : this.Page.Writer.Pages.IndexOf(this.Page);

  public int CompareTo(object obj)
  {
    if (obj == null)
      return 1;
    int result = 0;
    Bookmark other = (Bookmark) obj;
    // Creation order is compared first, and creation orders differ between distinct bookmarks, so
    // the sort follows creation order; the later keys decide only when those values are equal.
    if (result == 0)
      result = this.CreationOrder - other.CreationOrder;
    if (result == 0)
      result = this.Level - other.Level;
    if (result == 0 && this.LastAtLevel != null)
      result = this.LastAtLevel.CompareTo((object) other.LastAtLevel);
    if (result == 0)
      result = this.PageIndex - other.PageIndex;
    if (result == 0)
      result = (int) (1000.0 * (other.Top - this.Top));
    return result;
  }

  internal void WriteBookmark(PdfWriter writer)
  {
    this.ObjectNumber = writer.BeginObject("Bookmark");
    writer.BeginDictionary();
    writer.WriteEntry("Title", this.Title, true);
    int pageObject = this.Page.ObjectNumber;
    // An XYZ destination on the page's object, which sets only the top coordinate and leaves left
    // and zoom null.
    writer.Write("/Dest [ {0} /XYZ null {1} null ]\r\n", writer.FormatReference(pageObject), writer.FormatNumber(this.Top));
    this.WriteLink(writer, "Parent", OutlineRelation.Parent);
    this.WriteLink(writer, "First", OutlineRelation.First);
    this.WriteLink(writer, "Prev", OutlineRelation.Previous);
    this.WriteLink(writer, "Next", OutlineRelation.Next);
    this.WriteLink(writer, "Last", OutlineRelation.Last);
    this.WriteLink(writer, "Count", OutlineRelation.Count);
    writer.EndDictionary();
    writer.EndObject();
  }

  internal void WriteLink(PdfWriter writer, System.String key, OutlineRelation relation)
  {
    int index = this.FindRelative(writer, relation);
    // A value of -2 means FindRelative found no such relative, so the key is left out; -1 (Parent
    // at level 0) still writes a link.
    if (index < -1)
      return;
    if (relation == OutlineRelation.Count)
    {
      // Count is written only when there are descendants; it is negative when the bookmark is
      // closed, e.g. 3 descendants give -3.
      if (index <= 0)
        return;
      writer.WriteEntry("Count", (long) (this.IsOpen ? index : -index));
    }
    else
    {
      // This maps a sorted position to its object number; -1 maps to the outline root itself,
      // which makes the root the parent of top-level bookmarks.
      int objectNumber = index + writer.Outline.ObjectNumber + 1;
      writer.WriteEntry(key, writer.FormatReference(objectNumber));
    }
  }

  /// <summary>
  /// Returns a position in SortedOutline, -1 for the root parent of a level-0 bookmark, the
  /// descendant count for Count, or -2 when there is none. For example, with levels [0, 1, 2, 1],
  /// the entry at 3 has Parent 0 and Previous 1, and the entry at 0 has Count 3.
  /// </summary>
  internal int FindRelative(PdfWriter writer, OutlineRelation relation)
  {
    Outline sortedOutline = writer.Outline.SortedOutline;
    int position;
    int index = sortedOutline.IndexOf(this);
    switch (relation)
    {
      case OutlineRelation.Parent:
        position = index - 1;
        while (position >= 0)
        {
          if (sortedOutline[position].Level < this.Level)
            return position;
          --position;
        }
        // A bookmark above level 0 with no shallower entry before it falls through to -2 and gets
        // no Parent key.
        if (this.Level == 0)
          return -1;
        break;
      case OutlineRelation.First:
        // The first child is the next entry, but only when it is deeper than this one.
        if (index < sortedOutline.Count - 1 && sortedOutline[index + 1].Level > this.Level)
          return index + 1;
        break;
      case OutlineRelation.Last:
        position = index + 1;
        // This skips past all deeper entries; the last one skipped is the last descendant, not
        // necessarily a direct child.
        while (position < sortedOutline.Count && sortedOutline[position].Level > this.Level)
          ++position;
        if (position - 1 > index)
          return position - 1;
        break;
      case OutlineRelation.Next:
        position = index + 1;
        // A sibling is the next entry at the same level, and the search stops when a shallower
        // entry ends the parent's subtree.
        while (position < sortedOutline.Count)
        {
          if (sortedOutline[position].Level == this.Level)
            return position;
          if (sortedOutline[position].Level < this.Level)
            break;
          ++position;
        }
        break;
      case OutlineRelation.Previous:
        position = index - 1;
        while (position >= 0)
        {
          if (sortedOutline[position].Level == this.Level)
            return position;
          if (sortedOutline[position].Level < this.Level)
            break;
          --position;
        }
        break;
      case OutlineRelation.Count:
        int count = 0;
        position = index + 1;
        while (position < sortedOutline.Count)
        {
          if (sortedOutline[position].Level <= this.Level)
            return position - index - 1;
          ++position;
          ++count;
        }
        return count;
    }
    return -2;
  }
}
