// Stand-in for the RTF document library's writer (outside code): writes RTF groups, control words and
// escaped text to a stream.
using System;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Writes RTF. Control words are written as "\name" or "\nameN"; text is escaped ('\', '{', '}' and
/// characters outside ASCII as \uN?).
/// </summary>
internal class RtfWriter : IDisposable
{
    private readonly TextWriter _writer;
    private readonly DocumentSettings _settings;
    private bool _needsDelimiter;

    internal RtfWriter(DocumentSettings settings, Stream stream)
    {
        _settings = settings;
        _writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true);
    }

    internal DocumentSettings Settings
    {
        get { return _settings; }
    }

    private void Raw(string text)
    {
        _writer.Write(text);
    }

    internal void OpenGroup()
    {
        Raw("{");
        _needsDelimiter = false;
    }

    internal void BeginGroup()
    {
        OpenGroup();
    }

    /// <summary>Opens an ignorable destination group: "{\*".</summary>
    internal void OpenDestinationGroup()
    {
        Raw("{\\*");
        _needsDelimiter = false;
    }

    internal void OpenIgnorableGroup()
    {
        OpenDestinationGroup();
    }

    internal void BeginDestination()
    {
        OpenDestinationGroup();
    }

    internal void CloseGroup()
    {
        Raw("}");
        _needsDelimiter = false;
    }

    internal void EndGroup()
    {
        CloseGroup();
    }

    internal void WriteControlWord(string name)
    {
        Raw("\\" + name);
        _needsDelimiter = true;
    }

    internal void WriteControlWord(string name, int parameter)
    {
        Raw("\\" + name + parameter.ToString(CultureInfo.InvariantCulture));
        _needsDelimiter = true;
    }

    internal void WriteControl(string name)
    {
        WriteControlWord(name);
    }

    internal void WriteControl(string name, int parameter)
    {
        WriteControlWord(name, parameter);
    }

    /// <summary>Writes a length in points as twips.</summary>
    internal void WriteTwips(string name, float value)
    {
        WriteControlWord(name, (int)Math.Round(value * 20f));
    }

    internal void WriteProperty(string name, int value)
    {
        WriteControlWord(name, value);
    }

    /// <summary>Writes a length in points as twips.</summary>
    internal void WriteProperty(string name, float value)
    {
        WriteControlWord(name, (int)Math.Round(value * 20f));
    }

    /// <summary>Ends a control word before text that could run into it.</summary>
    internal void WriteDelimiter()
    {
        Raw(" ");
        _needsDelimiter = false;
    }

    internal void WriteSeparator()
    {
        WriteDelimiter();
    }

    internal void WriteSemicolon()
    {
        Raw(";");
        _needsDelimiter = false;
    }

    internal void WriteText(string text)
    {
        WriteText(text, true, false);
    }

    /// <summary>Writes escaped text; with keepLineBreaks false, line breaks become \par.</summary>
    internal void WriteText(string text, bool escape, bool keepLineBreaks)
    {
        if (string.IsNullOrEmpty(text))
            return;
        if (_needsDelimiter)
            WriteDelimiter();
        StringBuilder sb = new StringBuilder(text.Length);
        foreach (char ch in text)
        {
            if (!escape)
                sb.Append(ch);
            else if (ch == '\\' || ch == '{' || ch == '}')
                sb.Append('\\').Append(ch);
            else if (ch == '\n' && !keepLineBreaks)
                sb.Append("\\par ");
            else if (ch == '\r' && !keepLineBreaks)
                continue;
            else if (ch > 127)
                sb.Append("\\u").Append(((short)ch).ToString(CultureInfo.InvariantCulture)).Append('?');
            else
                sb.Append(ch);
        }
        Raw(sb.ToString());
    }

    public void Dispose()
    {
        _writer.Flush();
    }
}
