using System.Text;

/// <summary>
/// Code 39 renderer. Each character is nine elements (five bars, four spaces, three of them wide),
/// passed through AlternateStrokes; characters are separated by a narrow space and the text is
/// framed by '*'. Lower-case letters are encoded as upper case.
/// </summary>
internal class Code39Barcode : WidthScaleRendererBase
{
  private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%*";

  private static readonly string[] Patterns = new string[] {
    "nnnwwnwnn", "wnnwnnnnw", "nnwwnnnnw", "wnwwnnnnn", "nnnwwnnnw", "wnnwwnnnn", "nnwwwnnnn", "nnnwnnwnw", "wnnwnnwnn", "nnwwnnwnn",
    "wnnnnwnnw", "nnwnnwnnw", "wnwnnwnnn", "nnnnwwnnw", "wnnnwwnnn", "nnwnwwnnn", "nnnnnwwnw", "wnnnnwwnn", "nnwnnwwnn", "nnnnwwwnn",
    "wnnnnnnww", "nnwnnnnww", "wnwnnnnwn", "nnnnwnnww", "wnnnwnnwn", "nnwnwnnwn", "nnnnnnwww", "wnnnnnwwn", "nnwnnnwwn", "nnnnwnwwn",
    "wwnnnnnnw", "nwwnnnnnw", "wwwnnnnnn", "nwnnwnnnw", "wwnnwnnnn", "nwwnwnnnn", "nwnnnnwnw", "wwnnnnwnn", "nwwnnnwnn", "nwnwnwnnn",
    "nwnwnnnwn", "nwnnnwnwn", "nnnwnwnwn", "nwnnwnwnn" };

  public Code39Barcode (TextStyle style) : base (style)
  {
  }

  protected override string GetText ()
  {
    if (string.IsNullOrEmpty (Text))
    {
      return string.Empty;
    }

    string text = "*" + Text.ToUpperInvariant () + "*";
    StringBuilder sb = new StringBuilder ();
    for (int i = 0; i < text.Length; i++)
    {
      int index = Alphabet.IndexOf (text[i]);
      // '*' is only valid as the frame.
      if (index < 0 || (text[i] == '*' && i > 0 && i < text.Length - 1))
      {
        SetError (BarcodeErrorCode.InvalidChar, i - 1);
        return null;
      }
      if (i > 0)
      {
        sb.Append ('s');
      }
      sb.Append (AlternateStrokes (Patterns[index]));
    }
    return sb.ToString ();
  }
}
