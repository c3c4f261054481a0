/*
 * Holds a fixed, read-only set of fonts and answers lookups over it by full name, family,
 * typographic family, file name and path. It also keeps mutable lists of fallback fonts, fallback
 * family names and EUDC fonts. A ReaderWriterLockSlim guards those three lists, and a monitor lock
 * on the same lock object guards a cache of family-name lookups. ChooseFallbackFont and
 * ChooseFallbackFontForRange walk the fallback fonts first, then resolve each fallback family
 * through FindFamilyName. They score every candidate that covers the requested code points and
 * keep the lowest score. Lookups over the fixed set take no lock because this class never changes
 * that set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using GrapeCity.Documents.Text;

#nullable disable
internal class FontFallbackCollection : System.Collections.ObjectModel.ReadOnlyCollection<GrapeCity.Documents.Text.Font>, IFontCollection
{
  /// <summary>
  /// Static, so one value is shared by all instances and threads, read and written with no locking.
  /// </summary>
  private static bool fallbackEnabled;
  /// <summary>
  /// NoRecursion makes a thread that enters this lock again get an exception. That is why
  /// FindFamilyName and SelectByFamilyName lock on this object with a monitor instead:
  /// ChooseFallbackFont calls FindFamilyName while holding the read lock.
  /// </summary>
  private readonly ReaderWriterLockSlim rwLock = new(LockRecursionPolicy.NoRecursion);
  /// <summary>
  /// Maps a family name, compared case-sensitively by the default string comparer, to every
  /// matching font in the fixed set. It is filled lazily under lock(rwLock), empty results are
  /// cached too, and no method here removes entries.
  /// </summary>
  private readonly Dictionary<string, GrapeCity.Documents.Text.Font[]> familyCache;
  /// <summary>
  /// Stays null until the first AppendFallbackFonts call with a non-empty array; readers treat null
  /// as empty.
  /// </summary>
  private List<GrapeCity.Documents.Text.Font> fallbackFontList;
  /// <summary>
  /// Supplied by the constructor and used without null checks, so it must not be null.
  /// </summary>
  private readonly List<string> fallbackFamilyList;
  /// <summary>
  /// Like fallbackFontList, null until first appended to.
  /// </summary>
  private List<GrapeCity.Documents.Text.Font> eudcFontList;
  /// <summary>
  /// Read and written with no lock.
  /// </summary>
  private GrapeCity.Documents.Text.Font defaultFont;

  /// <summary>
  /// fonts must be a List&lt;Font&gt;, because the lookups cast Items back to List&lt;Font&gt; and
  /// would otherwise throw InvalidCastException. fallbackFamilies is kept by reference, so later
  /// calls change the caller's own list.
  /// </summary>
  internal FontFallbackCollection(IList<GrapeCity.Documents.Text.Font> fonts, List<string> fallbackFamilies)
    : base(fonts)
  {
    this.fallbackFamilyList = fallbackFamilies;
    this.familyCache = new Dictionary<string, GrapeCity.Documents.Text.Font[]>();
  }

  public static bool FallbackEnabled
  {
    get => FontFallbackCollection.fallbackEnabled;
    set => FontFallbackCollection.fallbackEnabled = value;
  }

  public GrapeCity.Documents.Text.Font DefaultFont
  {
    get => this.defaultFont;
    set => this.defaultFont = value;
  }

  /// <summary>
  /// Returns a copy taken under the read lock, so later changes do not show in the array; returns
  /// the shared empty array if nothing was ever appended.
  /// </summary>
  public GrapeCity.Documents.Text.Font[] GetFallbackFonts()
  {
    this.rwLock.EnterReadLock();
    try
    {
      GrapeCity.Documents.Text.Font[] fallbackFonts = this.fallbackFontList?.ToArray();
      return fallbackFonts ?? FontCollection.EmptyFontArr;
    }
    finally
    {
      this.rwLock.ExitReadLock();
    }
  }

  /// <summary>
  /// Null entries are skipped, and a font already present is not added again. Presence is judged by
  /// reference identity, not equality, so the list keeps the order of first appearance.
  /// </summary>
  public void AppendFallbackFonts(params GrapeCity.Documents.Text.Font[] fonts)
  {
    if (fonts != null && fonts.Length != 0)
    {
      this.rwLock.EnterWriteLock();
      try
      {
        List<GrapeCity.Documents.Text.Font> fallbackFonts = this.fallbackFontList;
        if (fallbackFonts == null)
        {
          fallbackFonts = new List<GrapeCity.Documents.Text.Font>();
          this.fallbackFontList = fallbackFonts;
        }
        for (int argIndex = 0; argIndex < fonts.Length; ++argIndex)
        {
          GrapeCity.Documents.Text.Font font = fonts[argIndex];
          if (font != null)
          {
            int count = fallbackFonts.Count;
            bool found = false;
            for (int listIndex = 0; listIndex < count; ++listIndex)
            {
              if ((object) fallbackFonts[listIndex] == (object) font)
              {
                found = true;
                break;
              }
            }
            if (!found)
              fallbackFonts.Add(font);
          }
        }
      }
      finally
      {
        this.rwLock.ExitWriteLock();
      }
    }
  }

  /// <summary>
  /// Walks the list from the end so RemoveAt does not shift entries still to be visited; each font
  /// is matched by reference identity.
  /// </summary>
  public void RemoveFallbackFonts(params GrapeCity.Documents.Text.Font[] fonts)
  {
    if (fonts == null)
      return;
    int length = fonts.Length;
    if (length == 0)
      return;
    this.rwLock.EnterWriteLock();
    try
    {
      List<GrapeCity.Documents.Text.Font> fallbackFonts = this.fallbackFontList;
      if (fallbackFonts == null)
        return;
      for (int listIndex = fallbackFonts.Count - 1; listIndex >= 0; --listIndex)
      {
        GrapeCity.Documents.Text.Font font = fallbackFonts[listIndex];
        for (int argIndex = 0; argIndex < length; ++argIndex)
        {
          if ((object) fonts[argIndex] == (object) font)
          {
            fallbackFonts.RemoveAt(listIndex);
            break;
          }
        }
      }
    }
    finally
    {
      this.rwLock.ExitWriteLock();
    }
  }

  /// <summary>
  /// Empties the list but keeps it allocated, so GetFallbackFonts then returns an empty array.
  /// </summary>
  public void ClearFallbackFonts()
  {
    this.rwLock.EnterWriteLock();
    try
    {
      this.fallbackFontList?.Clear();
    }
    finally
    {
      this.rwLock.ExitWriteLock();
    }
  }

  /// <summary>
  /// Returns a copy made under the read lock.
  /// </summary>
  public string[] GetFallbackFontFamilies()
  {
    this.rwLock.EnterReadLock();
    try
    {
      return this.fallbackFamilyList.ToArray();
    }
    finally
    {
      this.rwLock.ExitReadLock();
    }
  }

  /// <summary>
  /// Null or empty names are skipped. Duplicates are found by ordinal, case-insensitive comparison,
  /// so appending "Arial" after "arial" keeps only the first spelling.
  /// </summary>
  public void AppendFallbackFontFamilies(params string[] families)
  {
    if (families == null || families.Length == 0)
      return;
    this.rwLock.EnterWriteLock();
    try
    {
      List<string> fontFamilies = this.fallbackFamilyList;
      for (int argIndex = 0; argIndex < families.Length; ++argIndex)
      {
        string family = families[argIndex];
        if (!string.IsNullOrEmpty(family))
        {
          int count = fontFamilies.Count;
          bool found = false;
          for (int listIndex = 0; listIndex < count; ++listIndex)
          {
            if (string.Compare(fontFamilies[listIndex], family, StringComparison.OrdinalIgnoreCase) == 0)
            {
              found = true;
              break;
            }
          }
          if (!found)
            fontFamilies.Add(family);
        }
      }
    }
    finally
    {
      this.rwLock.ExitWriteLock();
    }
  }

  /// <summary>
  /// Removes every stored name equal to any argument under ordinal, case-insensitive comparison,
  /// walking backwards so removals do not disturb the loop.
  /// </summary>
  public void RemoveFallbackFontFamilies(params string[] families)
  {
    if (families == null)
      return;
    int length = families.Length;
    if (length == 0)
      return;
    this.rwLock.EnterWriteLock();
    try
    {
      List<string> fontFamilies = this.fallbackFamilyList;
      for (int listIndex = fontFamilies.Count - 1; listIndex >= 0; --listIndex)
      {
        string family = fontFamilies[listIndex];
        for (int argIndex = 0; argIndex < length; ++argIndex)
        {
          if (string.Compare(families[argIndex], family, StringComparison.OrdinalIgnoreCase) == 0)
          {
            fontFamilies.RemoveAt(listIndex);
            break;
          }
        }
      }
    }
    finally
    {
      this.rwLock.ExitWriteLock();
    }
  }

  public void ClearFallbackFontFamilies()
  {
    this.rwLock.EnterWriteLock();
    try
    {
      this.fallbackFamilyList.Clear();
    }
    finally
    {
      this.rwLock.ExitWriteLock();
    }
  }

  /// <summary>
  /// EditorBrowsable(Never) only hides the EUDC members from IntelliSense. They behave like the
  /// fallback-font members and share the same reader-writer lock.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public GrapeCity.Documents.Text.Font[] GetEudcFonts()
  {
    this.rwLock.EnterReadLock();
    try
    {
      GrapeCity.Documents.Text.Font[] eudcFonts = this.eudcFontList?.ToArray();
      return eudcFonts ?? FontCollection.EmptyFontArr;
    }
    finally
    {
      this.rwLock.ExitReadLock();
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void AppendEudcFonts(params GrapeCity.Documents.Text.Font[] fonts)
  {
    if (fonts != null && fonts.Length != 0)
    {
      this.rwLock.EnterWriteLock();
      try
      {
        List<GrapeCity.Documents.Text.Font> eudcFonts = this.eudcFontList;
        if (eudcFonts == null)
        {
          eudcFonts = new List<GrapeCity.Documents.Text.Font>();
          this.eudcFontList = eudcFonts;
        }
        for (int argIndex = 0; argIndex < fonts.Length; ++argIndex)
        {
          GrapeCity.Documents.Text.Font font = fonts[argIndex];
          if (font != null)
          {
            int count = eudcFonts.Count;
            bool found = false;
            for (int listIndex = 0; listIndex < count; ++listIndex)
            {
              if ((object) eudcFonts[listIndex] == (object) font)
              {
                found = true;
                break;
              }
            }
            if (!found)
              eudcFonts.Add(font);
          }
        }
      }
      finally
      {
        this.rwLock.ExitWriteLock();
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void RemoveEudcFonts(params GrapeCity.Documents.Text.Font[] fonts)
  {
    if (fonts == null)
      return;
    int length = fonts.Length;
    if (length == 0)
      return;
    this.rwLock.EnterWriteLock();
    try
    {
      List<GrapeCity.Documents.Text.Font> eudcFonts = this.eudcFontList;
      if (eudcFonts == null)
        return;
      for (int listIndex = eudcFonts.Count - 1; listIndex >= 0; --listIndex)
      {
        GrapeCity.Documents.Text.Font font = eudcFonts[listIndex];
        for (int argIndex = 0; argIndex < length; ++argIndex)
        {
          if ((object) fonts[argIndex] == (object) font)
          {
            eudcFonts.RemoveAt(listIndex);
            break;
          }
        }
      }
    }
    finally
    {
      this.rwLock.ExitWriteLock();
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void ClearEudcFonts()
  {
    this.rwLock.EnterWriteLock();
    try
    {
      this.eudcFontList?.Clear();
    }
    finally
    {
      this.rwLock.ExitWriteLock();
    }
  }

  /// <summary>
  /// Takes no lock, since it reads only the fixed set; full names compare ordinally ignoring case,
  /// and the first match in list order wins.
  /// </summary>
  public GrapeCity.Documents.Text.Font FindFullName(string fullName)
  {
    if (!string.IsNullOrEmpty(fullName))
    {
      List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
      int count = items.Count;
      for (int index = 0; index < count; ++index)
      {
        GrapeCity.Documents.Text.Font font = items[index];
        if (string.Compare(font.FullFontName, fullName, StringComparison.OrdinalIgnoreCase) == 0)
          return font;
      }
    }
    return null;
  }

  /// <summary>
  /// Both names must be non-empty. The full name compares ordinally ignoring case, while the file
  /// name goes to EqualFileName with the current UI culture's CompareInfo.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public GrapeCity.Documents.Text.Font FindFullName(string fullName, string fileName)
  {
    if (!string.IsNullOrEmpty(fullName) && !string.IsNullOrEmpty(fileName))
    {
      List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
      int count = items.Count;
      CompareInfo compareInfo = CultureInfo.CurrentUICulture.CompareInfo;
      for (int index = 0; index < count; ++index)
      {
        GrapeCity.Documents.Text.Font font = items[index];
        if (string.Compare(font.FullFontName, fullName, StringComparison.OrdinalIgnoreCase) == 0 && font.EqualFileName(fileName, compareInfo))
          return font;
      }
    }
    return null;
  }

  /// <summary>
  /// Returns an exact style match within one family if one exists, otherwise a near style picked by
  /// the fixed preference order at the end. Returns null for an empty name or for a family with no
  /// fonts.
  /// </summary>
  public GrapeCity.Documents.Text.Font FindFamilyName(
    string familyName,
    bool italic = false,
    bool bold = false)
  {
    if (string.IsNullOrEmpty(familyName))
      return null;
    GrapeCity.Documents.Text.Font[] fontArray;
    // The monitor lock lets this run inside ChooseFallbackFont's read lock without tripping
    // NoRecursion. It also keeps two threads from adding the same key, which Dictionary.Add would
    // reject.
    lock (this.rwLock)
    {
      if (!this.familyCache.TryGetValue(familyName, out fontArray))
      {
        List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
        List<GrapeCity.Documents.Text.Font> fontList = null;
        for (int index = 0; index < items.Count; ++index)
        {
          GrapeCity.Documents.Text.Font font = items[index];
          if (font.MatchFontFamilyName(familyName))
          {
            if (fontList == null)
              fontList = new List<GrapeCity.Documents.Text.Font>();
            fontList.Add(font);
          }
        }
        // An empty result is cached too, so a missing family is scanned for only once.
        fontArray = fontList != null ? fontList.ToArray() : FontCollection.EmptyFontArr;
        this.familyCache.Add(familyName, fontArray);
      }
    }
    if (fontArray.Length == 0)
      return null;
    FontFlags style = FontFlags.None;
    if (italic)
      style |= FontFlags.Italic;
    if (bold)
      style |= FontFlags.Bold;
    GrapeCity.Documents.Text.Font regularFont = null;
    GrapeCity.Documents.Text.Font italicFont = null;
    GrapeCity.Documents.Text.Font boldFont = null;
    GrapeCity.Documents.Text.Font boldItalicFont = null;
    for (int index = 0; index < fontArray.Length; ++index)
    {
      GrapeCity.Documents.Text.Font candidate = fontArray[index];
      // Only the style bits are compared. The first font whose bits equal the request is returned
      // at once; for every other style only the first font seen is remembered.
      FontFlags flags = candidate.Flags & FontFlags.StyleMask;
      if (flags == style)
        return candidate;
      switch (flags)
      {
        case FontFlags.None:
          if (regularFont == null)
          {
            regularFont = candidate;
            continue;
          }
          continue;
        case FontFlags.Italic:
          if (italicFont == null)
          {
            italicFont = candidate;
            continue;
          }
          continue;
        case FontFlags.Bold:
          if (boldFont == null)
          {
            boldFont = candidate;
            continue;
          }
          continue;
        case FontFlags.StyleMask:
          if (boldItalicFont == null)
          {
            boldItalicFont = candidate;
            continue;
          }
          continue;
        default:
          continue;
      }
    }
    // Fallback order when no exact match exists. For example, a bold-italic request to a family
    // holding only regular and bold faces gets the bold face, because the italic slot is empty.
    if (italic & bold)
      return italicFont ?? boldFont ?? regularFont;
    if (italic)
      return regularFont ?? boldItalicFont ?? boldFont;
    if (bold)
      return regularFont ?? boldItalicFont ?? italicFont;
    return regularFont ?? boldFont ?? italicFont ?? boldItalicFont;
  }

  /// <summary>
  /// Searches several families in order with one shared set of style slots. An exact style match in
  /// any family returns at once, even from a later family, while each near-style slot keeps the
  /// first font found across all families.
  /// </summary>
  public GrapeCity.Documents.Text.Font FindFamilyName(
    string[] familyNames,
    bool italic = false,
    bool bold = false)
  {
    if (familyNames == null || familyNames.Length == 0)
      return null;
    FontFlags style = FontFlags.None;
    if (italic)
      style |= FontFlags.Italic;
    if (bold)
      style |= FontFlags.Bold;
    GrapeCity.Documents.Text.Font regularFont = null;
    GrapeCity.Documents.Text.Font italicFont = null;
    GrapeCity.Documents.Text.Font boldFont = null;
    GrapeCity.Documents.Text.Font boldItalicFont = null;
    lock (this.rwLock)
    {
      List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
      // A scratch list reused across families, so at most one list is allocated per call.
      List<GrapeCity.Documents.Text.Font> fontList = null;
      int count = items.Count;
      for (int familyIndex = 0; familyIndex < familyNames.Length; ++familyIndex)
      {
        string family = familyNames[familyIndex];
        if (!string.IsNullOrEmpty(family))
        {
          GrapeCity.Documents.Text.Font[] fontArray;
          if (!this.familyCache.TryGetValue(family, out fontArray))
          {
            for (int fontIndex = 0; fontIndex < count; ++fontIndex)
            {
              GrapeCity.Documents.Text.Font font = items[fontIndex];
              if (font.MatchFontFamilyName(family))
              {
                if (fontList == null)
                  fontList = new List<GrapeCity.Documents.Text.Font>();
                fontList.Add(font);
              }
            }
            if (fontList == null || fontList.Count == 0)
            {
              fontArray = FontCollection.EmptyFontArr;
            }
            else
            {
              fontArray = fontList.ToArray();
              // Cleared so the next uncached family starts from an empty scratch list.
              fontList.Clear();
            }
            this.familyCache.Add(family, fontArray);
          }
          for (int candidateIndex = 0; candidateIndex < fontArray.Length; ++candidateIndex)
          {
            GrapeCity.Documents.Text.Font candidate = fontArray[candidateIndex];
            FontFlags flags = candidate.Flags & FontFlags.StyleMask;
            if (flags == style)
              return candidate;
            switch (flags)
            {
              case FontFlags.None:
                if (regularFont == null)
                {
                  regularFont = candidate;
                  continue;
                }
                continue;
              case FontFlags.Italic:
                if (italicFont == null)
                {
                  italicFont = candidate;
                  continue;
                }
                continue;
              case FontFlags.Bold:
                if (boldFont == null)
                {
                  boldFont = candidate;
                  continue;
                }
                continue;
              case FontFlags.StyleMask:
                if (boldItalicFont == null)
                {
                  boldItalicFont = candidate;
                  continue;
                }
                continue;
              default:
                continue;
            }
          }
        }
      }
    }
    if (italic & bold)
      return italicFont ?? boldFont ?? regularFont;
    if (italic)
      return regularFont ?? boldItalicFont ?? boldFont;
    if (bold)
      return regularFont ?? boldItalicFont ?? italicFont;
    return regularFont ?? boldFont ?? italicFont ?? boldItalicFont;
  }

  /// <summary>
  /// File names are matched by EqualFileName, given the current UI culture's CompareInfo; the first
  /// match wins.
  /// </summary>
  public GrapeCity.Documents.Text.Font FindFileName(string fileName)
  {
    if (!string.IsNullOrEmpty(fileName))
    {
      List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
      int count = items.Count;
      CompareInfo compareInfo = CultureInfo.CurrentUICulture.CompareInfo;
      for (int index = 0; index < count; ++index)
      {
        GrapeCity.Documents.Text.Font font = items[index];
        if (font.EqualFileName(fileName, compareInfo))
          return font;
      }
    }
    return null;
  }

  /// <summary>
  /// Paths compare culture-sensitively under the current UI culture, ignoring case, unlike the
  /// ordinal comparison used for full names.
  /// </summary>
  public GrapeCity.Documents.Text.Font FindFontPath(string fontPath)
  {
    if (!string.IsNullOrEmpty(fontPath))
    {
      List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
      int count = items.Count;
      CompareInfo compareInfo = CultureInfo.CurrentUICulture.CompareInfo;
      for (int index = 0; index < count; ++index)
      {
        GrapeCity.Documents.Text.Font font = items[index];
        if (compareInfo.Compare(font.FontPath, fontPath, CompareOptions.IgnoreCase) == 0)
          return font;
      }
    }
    return null;
  }

  /// <summary>
  /// Searches only the EUDC list, under the read lock; returning from inside the try still runs
  /// ExitReadLock.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public GrapeCity.Documents.Text.Font FindEudcByFontPath(string fontPath)
  {
    if (!string.IsNullOrEmpty(fontPath))
    {
      CompareInfo compareInfo = CultureInfo.CurrentUICulture.CompareInfo;
      this.rwLock.EnterReadLock();
      try
      {
        List<GrapeCity.Documents.Text.Font> eudcFonts = this.eudcFontList;
        if (eudcFonts != null)
        {
          int count = eudcFonts.Count;
          for (int index = 0; index < count; ++index)
          {
            GrapeCity.Documents.Text.Font font = eudcFonts[index];
            if (compareInfo.Compare(font.FontPath, fontPath, CompareOptions.IgnoreCase) == 0)
              return font;
          }
        }
      }
      finally
      {
        this.rwLock.ExitReadLock();
      }
    }
    return null;
  }

  /// <summary>
  /// Allocates a new list; the two-argument form lets a caller reuse one.
  /// </summary>
  public List<GrapeCity.Documents.Text.Font> SelectByFullName(string fullName)
  {
    List<GrapeCity.Documents.Text.Font> byFullName = new List<GrapeCity.Documents.Text.Font>();
    this.SelectByFullName(fullName, byFullName);
    return byFullName;
  }

  /// <summary>
  /// result is cleared first, so an empty or null name yields an empty list rather than old
  /// contents; result itself must not be null.
  /// </summary>
  public void SelectByFullName(string fullName, List<GrapeCity.Documents.Text.Font> result)
  {
    result.Clear();
    if (string.IsNullOrEmpty(fullName))
      return;
    List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
    int count = items.Count;
    for (int index = 0; index < count; ++index)
    {
      GrapeCity.Documents.Text.Font font = items[index];
      if (string.Compare(font.FullFontName, fullName, StringComparison.OrdinalIgnoreCase) == 0)
        result.Add(font);
    }
  }

  public List<GrapeCity.Documents.Text.Font> SelectByFamilyName(string familyName)
  {
    List<GrapeCity.Documents.Text.Font> byFamilyName = new List<GrapeCity.Documents.Text.Font>();
    this.SelectByFamilyName(familyName, byFamilyName);
    return byFamilyName;
  }

  /// <summary>
  /// Shares familyCache with FindFamilyName. On a miss, one pass fills both result and the cached
  /// array, and the early return skips the copy loop used on a hit. Every matching font is
  /// returned, whatever its style.
  /// </summary>
  public void SelectByFamilyName(string familyName, List<GrapeCity.Documents.Text.Font> result)
  {
    result.Clear();
    if (string.IsNullOrEmpty(familyName))
      return;
    lock (this.rwLock)
    {
      GrapeCity.Documents.Text.Font[] collection;
      if (!this.familyCache.TryGetValue(familyName, out collection))
      {
        List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
        List<GrapeCity.Documents.Text.Font> selectedList = null;
        for (int index = 0; index < items.Count; ++index)
        {
          GrapeCity.Documents.Text.Font font = items[index];
          if (font.MatchFontFamilyName(familyName))
          {
            if (selectedList == null)
              selectedList = new List<GrapeCity.Documents.Text.Font>();
            selectedList.Add(font);
            result.Add(font);
          }
        }
        collection = selectedList != null ? selectedList.ToArray() : FontCollection.EmptyFontArr;
        this.familyCache.Add(familyName, collection);
        return;
      }
      for (int index = 0; index < collection.Length; ++index)
        result.Add(collection[index]);
    }
  }

  public List<GrapeCity.Documents.Text.Font> SelectByTypographicFamilyName(string familyName)
  {
    List<GrapeCity.Documents.Text.Font> familyNameFonts = new List<GrapeCity.Documents.Text.Font>();
    this.SelectByTypographicFamilyName(familyName, familyNameFonts);
    return familyNameFonts;
  }

  /// <summary>
  /// Matches TypographicFamilyName exactly, ordinal and ignoring case, and bypasses familyCache,
  /// unlike SelectByFamilyName, which uses MatchFontFamilyName.
  /// </summary>
  public void SelectByTypographicFamilyName(string familyName, List<GrapeCity.Documents.Text.Font> result)
  {
    result.Clear();
    if (string.IsNullOrEmpty(familyName))
      return;
    List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
    int count = items.Count;
    for (int index = 0; index < count; ++index)
    {
      GrapeCity.Documents.Text.Font font = items[index];
      if (string.Compare(font.TypographicFamilyName, familyName, StringComparison.OrdinalIgnoreCase) == 0)
        result.Add(font);
    }
  }

  public List<GrapeCity.Documents.Text.Font> SelectByFileName(string fileName)
  {
    List<GrapeCity.Documents.Text.Font> byFileName = new List<GrapeCity.Documents.Text.Font>();
    this.SelectByFileName(fileName, byFileName);
    return byFileName;
  }

  public void SelectByFileName(string fileName, List<GrapeCity.Documents.Text.Font> result)
  {
    result.Clear();
    if (string.IsNullOrEmpty(fileName))
      return;
    List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
    int count = items.Count;
    CompareInfo compareInfo = CultureInfo.CurrentUICulture.CompareInfo;
    for (int index = 0; index < count; ++index)
    {
      GrapeCity.Documents.Text.Font font = items[index];
      if (font.EqualFileName(fileName, compareInfo))
        result.Add(font);
    }
  }

  public List<GrapeCity.Documents.Text.Font> SelectByFontPath(string fontPath)
  {
    List<GrapeCity.Documents.Text.Font> byFontPath = new List<GrapeCity.Documents.Text.Font>();
    this.SelectByFontPath(fontPath, byFontPath);
    return byFontPath;
  }

  public void SelectByFontPath(string fontPath, List<GrapeCity.Documents.Text.Font> result)
  {
    result.Clear();
    if (string.IsNullOrEmpty(fontPath))
      return;
    List<GrapeCity.Documents.Text.Font> items = (List<GrapeCity.Documents.Text.Font>) this.Items;
    int count = items.Count;
    CompareInfo compareInfo = CultureInfo.CurrentUICulture.CompareInfo;
    for (int index = 0; index < count; ++index)
    {
      GrapeCity.Documents.Text.Font font = items[index];
      if (compareInfo.Compare(font.FontPath, fontPath, CompareOptions.IgnoreCase) == 0)
        result.Add(font);
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public List<GrapeCity.Documents.Text.Font> SelectEudcByFontPath(string fontPath)
  {
    List<GrapeCity.Documents.Text.Font> eudcByFontPath = new List<GrapeCity.Documents.Text.Font>();
    this.SelectEudcByFontPath(fontPath, eudcByFontPath);
    return eudcByFontPath;
  }

  /// <summary>
  /// Collects every EUDC font with that path; result is cleared before the read lock is taken.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void SelectEudcByFontPath(string fontPath, List<GrapeCity.Documents.Text.Font> result)
  {
    result.Clear();
    if (string.IsNullOrEmpty(fontPath))
      return;
    CompareInfo compareInfo = CultureInfo.CurrentUICulture.CompareInfo;
    this.rwLock.EnterReadLock();
    try
    {
      List<GrapeCity.Documents.Text.Font> eudcFonts = this.eudcFontList;
      if (eudcFonts == null)
        return;
      int count = eudcFonts.Count;
      for (int index = 0; index < count; ++index)
      {
        GrapeCity.Documents.Text.Font font = eudcFonts[index];
        if (compareInfo.Compare(font.FontPath, fontPath, CompareOptions.IgnoreCase) == 0)
          result.Add(font);
      }
    }
    finally
    {
      this.rwLock.ExitReadLock();
    }
  }

  /// <summary>
  /// Chooses, for one code point, the fallback font or fallback-family font with the lowest score
  /// from FontDataHelper.o, or null when nothing qualifies. Ties keep the earlier candidate because
  /// the comparison is strict, so explicit fallback fonts beat family fonts of equal score.
  /// </summary>
  public GrapeCity.Documents.Text.Font ChooseFallbackFont(
    int codePoint,
    GrapeCity.Documents.Text.Font targetFont,
    bool matchPitchAndFamily,
    bool matchQuality,
    bool avoidNotdef = false,
    bool onlyFontProgramNotUsed = false,
    bool selectBySystemFont = false)
  {
    GrapeCity.Documents.Text.Font best = null;
    this.rwLock.EnterReadLock();
    try
    {
      List<GrapeCity.Documents.Text.Font> fallbackFonts = this.fallbackFontList;
      // Starting at int.MaxValue, any candidate wins unless its score is int.MaxValue itself.
      int bestScore = int.MaxValue;
      if (fallbackFonts != null)
      {
        for (int index = 0; index < fallbackFonts.Count; ++index)
        {
          GrapeCity.Documents.Text.Font fallback = fallbackFonts[index];
          GrapeCity.Documents.Text.Font candidate = null;
          // With onlyFontProgramNotUsed set, only fonts with CanEmbed qualify directly. Otherwise,
          // or if the code point is missing, selectBySystemFont lets the font's EUDC link for this
          // code point be tried, and the link's c member becomes the candidate.
          if ((fallback.CanEmbed || !onlyFontProgramNotUsed) && fallback.ContainsCodePoint(codePoint))
            candidate = fallback;
          else if (selectBySystemFont)
          {
            EudcLink link = fallback.ChooseEudcFontLink(codePoint, onlyFontProgramNotUsed);
            if (link != null)
              candidate = link.c;
          }
          if (candidate != null)
          {
            // The last argument is false here; the range variant passes true.
            int score = FontDataHelper.o(targetFont, candidate, matchPitchAndFamily, matchQuality, avoidNotdef, false);
            if (score < bestScore)
            {
              best = candidate;
              bestScore = score;
            }
          }
        }
      }
      // FindFamilyName only takes a monitor lock, so calling it while the read lock is held does
      // not re-enter rwLock.
      List<string> fallbackFontFamilies = this.fallbackFamilyList;
      for (int index = 0; index < fallbackFontFamilies.Count; ++index)
      {
        // The target font's italic and bold style is passed to FindFamilyName.
        GrapeCity.Documents.Text.Font familyFont = this.FindFamilyName(fallbackFontFamilies[index], targetFont != null && (targetFont.Flags & FontFlags.Italic) != FontFlags.None, targetFont != null && (targetFont.Flags & FontFlags.Bold) != FontFlags.None);
        if (familyFont != null)
        {
          GrapeCity.Documents.Text.Font candidate = null;
          if ((familyFont.CanEmbed || !onlyFontProgramNotUsed) && familyFont.ContainsCodePoint(codePoint))
            candidate = familyFont;
          else if (selectBySystemFont)
          {
            EudcLink link = familyFont.ChooseEudcFontLink(codePoint, onlyFontProgramNotUsed);
            if (link != null)
              candidate = link.c;
          }
          if (candidate != null)
          {
            int score = FontDataHelper.o(targetFont, candidate, matchPitchAndFamily, matchQuality, avoidNotdef, false);
            if (score < bestScore)
            {
              best = candidate;
              bestScore = score;
            }
          }
        }
      }
    }
    finally
    {
      this.rwLock.ExitReadLock();
    }
    return best;
  }

  /// <summary>
  /// Like ChooseFallbackFont, but a candidate must contain every code point from codePoints[cp0]
  /// through codePoints[cp1], and no EUDC link is tried. For example, cp0 = 2 and cp1 = 4 checks
  /// indices 4, 3, 2. If cp0 &gt; cp1, the check is empty and every allowed font qualifies.
  /// </summary>
  internal GrapeCity.Documents.Text.Font ChooseFallbackFontForRange(
    int[] codePoints,
    int cp0,
    int cp1,
    GrapeCity.Documents.Text.Font targetFont,
    bool matchPitchAndFamily,
    bool matchQuality,
    bool avoidNotdef = false,
    bool onlyFontProgramNotUsed = false)
  {
    GrapeCity.Documents.Text.Font best = null;
    this.rwLock.EnterReadLock();
    try
    {
      List<GrapeCity.Documents.Text.Font> fallbackFonts = this.fallbackFontList;
      int bestScore = int.MaxValue;
      if (fallbackFonts != null)
      {
        for (int index = 0; index < fallbackFonts.Count; ++index)
        {
          GrapeCity.Documents.Text.Font fallback = fallbackFonts[index];
          GrapeCity.Documents.Text.Font candidate = null;
          // Coverage is checked only for fonts allowed by onlyFontProgramNotUsed.
          if (fallback.CanEmbed || !onlyFontProgramNotUsed)
          {
            for (int cpIndex = cp1; cpIndex >= cp0; --cpIndex)
            {
              if (!fallback.ContainsCodePoint(codePoints[cpIndex]))
              {
                // Clearing fallback at the first missing code point makes the candidate null, so
                // this font is skipped below.
                fallback = null;
                break;
              }
            }
            candidate = fallback;
          }
          if (candidate != null)
          {
            int score = FontDataHelper.o(targetFont, candidate, matchPitchAndFamily, matchQuality, avoidNotdef, true);
            if (score < bestScore)
            {
              best = candidate;
              bestScore = score;
            }
          }
        }
      }
      List<string> fallbackFontFamilies = this.fallbackFamilyList;
      for (int index = 0; index < fallbackFontFamilies.Count; ++index)
      {
        // A null targetFont asks FindFamilyName for the plain style.
        GrapeCity.Documents.Text.Font familyFont = this.FindFamilyName(fallbackFontFamilies[index], targetFont != null && (targetFont.Flags & FontFlags.Italic) != FontFlags.None, targetFont != null && (targetFont.Flags & FontFlags.Bold) != FontFlags.None);
        if (familyFont != null)
        {
          GrapeCity.Documents.Text.Font candidate = null;
          if (familyFont.CanEmbed || !onlyFontProgramNotUsed)
          {
            for (int cpIndex = cp1; cpIndex >= cp0; --cpIndex)
            {
              if (!familyFont.ContainsCodePoint(codePoints[cpIndex]))
              {
                familyFont = null;
                break;
              }
            }
            candidate = familyFont;
          }
          if (candidate != null)
          {
            int score = FontDataHelper.o(targetFont, candidate, matchPitchAndFamily, matchQuality, avoidNotdef, true);
            if (score < bestScore)
            {
              best = candidate;
              bestScore = score;
            }
          }
        }
      }
    }
    finally
    {
      this.rwLock.ExitReadLock();
    }
    return best;
  }
}
