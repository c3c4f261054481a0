/*
 * Collects bookmarks, dropping any whose key matches an earlier one, and writes them as the PDF
 * outline: a root object followed by every kept bookmark in sorted order. WriteOutline builds
 * SortedOutline before writing, and Bookmark.FindRelative reads it, so bookmarks are written only
 * through this method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
internal class Outline : System.Collections.Generic.List<Bookmark>
{
  private Dictionary<System.String, int> indexByKey;
  internal int ObjectNumber;
  internal PdfWriter writer;
  internal Outline SortedOutline;

  internal Outline(PdfWriter writer)
  {
    this.indexByKey = new Dictionary<System.String, int>();
    this.writer = writer;
  }

  public void AddUnique(Bookmark bookmark)
  {
    // The parts are joined without separators, and tops are bucketed by 4 units; for example, page
    // 0, "Intro", level 1 and top 101 give "0Intro125".
    System.String key = string.Format("{0}{1}{2}{3}", bookmark.PageIndex, bookmark.Title, bookmark.Level, System.Math.Round(bookmark.Top / 4.0));
    if (this.indexByKey.ContainsKey(key))
      return;
    this.indexByKey.Add(key, this.Count);
    this.Add(bookmark);
  }

  public Bookmark FindByKey(System.String title, int pageIndex, int level, double top)
  {
    System.String key = string.Format("{0}{1}{2}{3}", pageIndex, title, level, System.Math.Round(top / 4.0));
    if (this.indexByKey.ContainsKey(key))
    {
      int index = this.indexByKey[key];
      if (index >= 0 && index < this.Count)
        return this[index];
    }
    return null;
  }

  internal void WriteOutline()
  {
    int maxLevels = 12;
    Bookmark[] lastAtLevel = new Bookmark[maxLevels];
    this.SortedOutline = new Outline(this.writer);
    foreach (Bookmark bookmark in this)
    {
      // Bookmarks whose page is not in the writer are skipped.
      if (bookmark.PageIndex > -1)
      {
        // LastAtLevel is the previously kept bookmark at the same level; levels outside 0–11 get
        // none.
        if (bookmark.Level >= 0 && bookmark.Level < maxLevels)
          bookmark.LastAtLevel = lastAtLevel[bookmark.Level];
        int countBefore = this.SortedOutline.Count;
        this.SortedOutline.AddUnique(bookmark);
        // The level slot is updated only when AddUnique actually added the bookmark.
        if (this.SortedOutline.Count > countBefore && bookmark.Level >= 0 && bookmark.Level < maxLevels)
          lastAtLevel[bookmark.Level] = bookmark;
      }
    }
    // With no bookmarks, no root object is written.
    if (this.SortedOutline.Count == 0)
      return;
    this.SortedOutline.Sort();
    this.ObjectNumber = this.writer.BeginObject("Outline object");
    this.writer.BeginDictionary();
    // Count is the total number of bookmarks across all levels.
    this.writer.WriteEntry("Count", (long) this.SortedOutline.Count);
    this.writer.Write("/First {0}", this.writer.FormatReference(this.ObjectNumber + 1));
    // Last is the last top-level bookmark; the bookmarks are written right after the root, in
    // sorted order.
    this.writer.Write("/Last {0}", this.writer.FormatReference(this.ObjectNumber + 1 + this.SortedOutline.FindLastIndex(b => b.Level == 0)));
    this.writer.EndDictionary();
    this.writer.EndObject();
    foreach (Bookmark bookmark in this.SortedOutline)
      bookmark.WriteBookmark(this.writer);
  }
}
