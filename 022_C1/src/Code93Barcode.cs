using System.Text;

/// <summary>
/// Code 93 renderer. Each character is nine modules of 'n' (bar) and 's' (space); the text is framed
/// by the start/stop character, followed by the two modulo 47 check characters C and K and a final
/// termination bar. Lower-case letters are encoded as upper case.
/// </summary>
internal class Code93Barcode : HeightRendererBase
{
  private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
  private const int StartStop = 47;

  // Modules of the 43 characters, the four shift characters and start/stop, '1' being a bar.
  private static readonly string[] Patterns = new string[] {
    "100010100", "101001000", "101000100", "101000010", "100101000", "100100100", "100100010", "101010000", "100010010", "100001010",
    "110101000", "110100100", "110100010", "110010100", "110010010", "110001010", "101101000", "101100100", "101100010", "100110100",
    "100011010", "101011000", "101001100", "101000110", "100101100", "100010110", "110110100", "110110010", "110101100", "110100110",
    "110010110", "110011010", "101101100", "101100110", "100110110", "100111010", "100101110", "111010100", "111010010", "111001010",
    "101101110", "101110110", "110101110", "100100110", "111011010", "111010110", "100110010", "101011110" };

  public Code93Barcode (TextStyle style) : base (style)
  {
  }

  private static int CheckValue (System.Collections.Generic.List<int> values, int maxWeight)
  {
    int sum = 0;
    int weight = 1;
    for (int i = values.Count - 1; i >= 0; i--)
    {
      sum += values[i] * weight;
      weight = weight == maxWeight ? 1 : weight + 1;
    }
    return sum % 47;
  }

  protected override string GetText ()
  {
    if (string.IsNullOrEmpty (Text))
    {
      return string.Empty;
    }

    string text = Text.ToUpperInvariant ();
    System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int> ();
    for (int i = 0; i < text.Length; i++)
    {
      int index = Alphabet.IndexOf (text[i]);
      if (index < 0)
      {
        SetError (BarcodeErrorCode.InvalidChar, i);
        return null;
      }
      values.Add (index);
    }
    values.Add (CheckValue (values, 20));
    values.Add (CheckValue (values, 15));

    StringBuilder sb = new StringBuilder ();
    sb.Append ("ssssssssss");
    sb.Append (Patterns[StartStop]);
    foreach (int value in values)
    {
      sb.Append (Patterns[value]);
    }
    sb.Append (Patterns[StartStop]);
    sb.Append ('1');
    sb.Append ("ssssssssss");
    return sb.ToString ().Replace ('1', 'n').Replace ('0', 's');
  }
}
