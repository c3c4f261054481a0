// Stand-in for the document engine's hyperlinks (C1.WPF.Document): a link with a target - a bookmark of the
// document, a file or web address, or an action (render another report, run a script) - and its status text.
// It holds what the report sets; following a link belongs to the viewer, which is not rebuilt.
using System.Collections.Generic;

namespace C1.WPF.Document
{
    /// <summary>Base of the link targets.</summary>
    public abstract class C1LinkTargetBase
    {
    }

    /// <summary>A target in a document: a bookmark, or an action to run.</summary>
    public class C1LinkTarget : C1LinkTargetBase
    {
        public C1LinkTarget(C1DocumentAction action, string bookmark)
        {
            Action = action;
            Bookmark = bookmark;
        }

        public C1DocumentAction Action { get; }
        public string Bookmark { get; }
    }

    /// <summary>A file or web address.</summary>
    public class C1LinkTargetFile : C1LinkTargetBase
    {
        public C1LinkTargetFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }

    /// <summary>Base of the actions a link runs.</summary>
    public abstract class C1DocumentAction
    {
    }

    /// <summary>Renders another report, given as its saved definition, with parameter values.</summary>
    public class RenderReportAction : C1DocumentAction
    {
        public RenderReportAction(byte[] reportDefinition, Dictionary<string, object> parameters)
        {
            ReportDefinition = reportDefinition;
            Parameters = parameters;
        }

        public byte[] ReportDefinition { get; }
        public Dictionary<string, object> Parameters { get; }
    }

    /// <summary>Runs a script of the report.</summary>
    public class ExecuteScriptAction : C1DocumentAction
    {
        public ExecuteScriptAction(string script)
        {
            Script = script;
        }

        public string Script { get; }
    }

    /// <summary>A link: its target and the text shown while the pointer is over it.</summary>
    public class C1Hyperlink
    {
        public C1Hyperlink(C1LinkTargetBase target) : this(target, null)
        {
        }

        public C1Hyperlink(C1LinkTargetBase target, string statusText)
        {
            LinkTarget = target;
            StatusText = statusText;
        }

        public C1LinkTargetBase LinkTarget { get; }
        public string StatusText { get; }
    }

    /// <summary>
    /// Draws or measures rich text. The stand-in measures the plain text of the RTF as lines of average-width
    /// characters (see <see cref="C1TextLayout"/>); it draws nothing.
    /// </summary>
    public class C1RichText : System.IDisposable
    {
        private string _rtf;

        /// <summary>The result of a measurement: the characters that fit and their box, in twips.</summary>
        public class MeasureInfo
        {
            public int FittedCharsCount;
            public bool AllCharsFitted;
            public System.Windows.Rect BoundsRectTw;
        }

        public bool DetectUrls { get; set; }

        public void SetRtf(string rtf)
        {
            _rtf = rtf;
        }

        /// <summary>Measures how many characters from <paramref name="first"/> fit in <paramref name="bounds"/> (twips).</summary>
        public MeasureInfo DrawOrMeasure(object graphics, object targetGraphics, System.Windows.Rect bounds, int first, int length, bool measureOnly)
        {
            string text = PlainText(_rtf ?? string.Empty);
            first = System.Math.Min(first, text.Length);
            length = length < 0 ? text.Length - first : System.Math.Min(length, text.Length - first);
            C1TextLayout layout = new C1TextLayout { MaxWidth = bounds.Width / 15 };
            layout.AddText(text.Substring(first, length), null);
            layout.MeasureAutoSize();
            int fitted = 0;
            double height = 0;
            double lineHeight = layout.Lines.Count == 0 ? 0 : layout.Height / layout.Lines.Count * 15;
            foreach (C1TextLine line in layout.Lines)
            {
                if (height + lineHeight > bounds.Height)
                {
                    break;
                }
                height += lineHeight;
                fitted = line.FirstCharIndex + line.Length;
            }
            return new MeasureInfo { FittedCharsCount = fitted, AllCharsFitted = fitted >= length, BoundsRectTw = new System.Windows.Rect(bounds.X, bounds.Y, layout.Width * 15, height) };
        }

        private static string PlainText(string rtf)
        {
            if (!rtf.StartsWith("{\\rtf"))
            {
                return rtf;
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '\\')
                {
                    int j = i + 1;
                    while (j < rtf.Length && char.IsLetter(rtf[j])) j++;
                    string word = rtf.Substring(i + 1, j - i - 1);
                    while (j < rtf.Length && (char.IsDigit(rtf[j]) || rtf[j] == '-')) j++;
                    if (j < rtf.Length && rtf[j] == ' ') j++;
                    if (word == "par" || word == "line") sb.Append('\n');
                    if (word.Length == 0 && j < rtf.Length) { sb.Append(rtf[j]); j++; }
                    i = j - 1;
                }
                else if (c != '{' && c != '}' && c != '\r' && c != '\n')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public void Dispose()
        {
            _rtf = null;
        }
    }
}
