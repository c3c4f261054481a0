using System.Text;

/// <summary>
/// Interleaved 2 of 5 renderer. Digits are taken in pairs, the first one drawn as bars and the
/// second as the spaces between them; an odd count gets a leading '0'. The start code is two
/// narrow bar/space pairs and the stop code a wide bar, a narrow space and a narrow bar.
/// </summary>
internal class Interleaved2Of5Barcode : WidthScaleRendererBase
{
  private static readonly string[] Patterns = new string[] {
    "nnwwn", "wnnnw", "nwnnw", "wwnnn", "nnwnw", "wnwnn", "nwwnn", "nnnww", "wnnwn", "nwnwn" };

  public Interleaved2Of5Barcode (TextStyle style) : base (style)
  {
  }

  protected override string GetText ()
  {
    if (string.IsNullOrEmpty (Text))
    {
      return string.Empty;
    }

    for (int i = 0; i < Text.Length; i++)
    {
      if (Text[i] < '0' || Text[i] > '9')
      {
        SetError (BarcodeErrorCode.InvalidChar, i);
        return null;
      }
    }

    string text = Text.Length % 2 == 0 ? Text : "0" + Text;
    StringBuilder sb = new StringBuilder ();
    sb.Append ("nsns");
    for (int i = 0; i < text.Length; i += 2)
    {
      string bars = Patterns[text[i] - '0'];
      string spaces = Patterns[text[i + 1] - '0'];
      for (int e = 0; e < 5; e++)
      {
        sb.Append (bars[e] == 'w' ? 'w' : 'n');
        sb.Append (spaces[e] == 'w' ? 'd' : 's');
      }
    }
    sb.Append ("wsn");
    return sb.ToString ();
  }
}
