using System.Drawing;
using System.Text;

/// <summary>
/// Code 128 renderer, the default symbology. Runs of four or more digits (or an all-digit text) use
/// code set C, other printable characters code set B and control characters code set A. '\u00CA'
/// in the encoded data stands for FNC1. Patterns are strings of 'n' (bar) and 's' (space) modules.
/// </summary>
internal class CompositeBarcodeBase : HeightRendererBase
{
  private const char Fnc1Char = '\u00CA';
  private const int Fnc1 = 102;
  private const int StartA = 103;
  private const int StartB = 104;
  private const int StartC = 105;
  private const int Stop = 106;
  private const int CodeA = 101;
  private const int CodeB = 100;
  private const int CodeC = 99;

  // Bar and space widths of the 107 symbols; the stop symbol has a seventh element.
  private static readonly string[] Widths = new string[] {
    "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
    "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
    "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
    "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
    "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
    "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
    "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
    "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
    "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
    "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
    "114131", "311141", "411131", "211412", "211214", "211232", "2331112" };

  public CompositeBarcodeBase (TextStyle style) : base (style)
  {
  }

  protected internal override BarcodeSettings CreateStyle ()
  {
    return CreateSettings ();
  }

  protected internal virtual BarcodeSettings CreateSettings ()
  {
    return new HeightStyle ();
  }

  /// <summary>
  /// The caption drawn under the bars.
  /// </summary>
  protected virtual string GetHumanReadable (string text)
  {
    return text;
  }

  /// <summary>
  /// The characters that are encoded, '\u00CA' standing for FNC1.
  /// </summary>
  protected virtual string GetEncodedData (string text)
  {
    return text;
  }

  private static int DigitRun (string text, int start)
  {
    int i = start;
    while (i < text.Length && text[i] >= '0' && text[i] <= '9')
    {
      i++;
    }
    return i - start;
  }

  /// <summary>
  /// Symbol values of the text, start symbol first, without check symbol and stop; null when a
  /// character has no Code 128 value.
  /// </summary>
  private static System.Collections.Generic.List<int> Encode (string text, out int invalidIndex)
  {
    System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int> ();
    int set = 0;
    invalidIndex = -1;

    for (int i = 0; i < text.Length; )
    {
      char ch = text[i];
      int run = DigitRun (text, i);
      bool useC = run >= 4 || (run >= 2 && run == text.Length - i && (set == CodeC || i == 0));
      if (useC)
      {
        if (set != CodeC)
        {
          values.Add (set == 0 ? StartC : CodeC);
          set = CodeC;
        }
        int pairs = run / 2;
        for (int p = 0; p < pairs; p++)
        {
          values.Add ((text[i] - '0') * 10 + (text[i + 1] - '0'));
          i += 2;
        }
        continue;
      }

      if (ch == Fnc1Char)
      {
        if (set == 0)
        {
          values.Add (StartB);
          set = CodeB;
        }
        values.Add (Fnc1);
        i++;
        continue;
      }

      if (ch < 32)
      {
        if (set != CodeA)
        {
          values.Add (set == 0 ? StartA : CodeA);
          set = CodeA;
        }
        values.Add (ch + 64);
      }
      else if (ch < 128)
      {
        if (set != CodeB)
        {
          values.Add (set == 0 ? StartB : CodeB);
          set = CodeB;
        }
        values.Add (ch - 32);
      }
      else
      {
        invalidIndex = i;
        return null;
      }
      i++;
    }
    return values;
  }

  protected override string GetText ()
  {
    string data = GetEncodedData (Text);
    if (string.IsNullOrEmpty (data))
    {
      SetError (BarcodeErrorCode.InvalidChar, 0);
      return null;
    }

    int invalidIndex;
    System.Collections.Generic.List<int> values = Encode (data, out invalidIndex);
    if (values == null)
    {
      SetError (BarcodeErrorCode.InvalidChar, invalidIndex);
      return null;
    }

    // Check symbol: the start value plus each value times its position, modulo 103.
    int sum = values[0];
    for (int i = 1; i < values.Count; i++)
    {
      sum += values[i] * i;
    }
    values.Add (sum % 103);
    values.Add (Stop);

    StringBuilder sb = new StringBuilder ();
    sb.Append ("ssssssssss");
    foreach (int value in values)
    {
      string widths = Widths[value];
      for (int e = 0; e < widths.Length; e++)
      {
        sb.Append (e % 2 == 0 ? 'n' : 's', widths[e] - '0');
      }
    }
    sb.Append ("ssssssssss");
    return sb.ToString ();
  }

  protected override void DrawText (Graphics g, Brush fg, float x, float y, SizeF size, string text)
  {
    string caption = GetHumanReadable (Text);
    if (caption != null)
    {
      DrawTextBox (g, fg, caption, x, y, size.Width, size.Height, 12f);
    }
  }
}
