// Stand-in for the RTF document library's reader (outside code): splits RTF text into the tokens of
// RtfNodes.cs (groups, control words with or without a parameter, text) and steps through them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

/// <summary>
/// Reads RTF one token at a time. Read moves to the next token; Kind, Name and Node describe it.
/// Index and Depth are the group nesting depth after the token (a group end is reported with the
/// closed start node and the depth outside the group). Unread steps back one token.
/// </summary>
internal class RtfReader : RtfReaderBase
{
    private readonly List<RtfNode> _tokens = new List<RtfNode>();
    private readonly List<int> _depths = new List<int>();
    private int _position = -1;
    private int _current = -1;
    private bool _reportIgnorable;

    internal RtfReader(DocumentSettings owner, Stream stream)
        : base(owner)
    {
        using (StreamReader text = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
        {
            Tokenize(text.ReadToEnd());
        }
        fontStack.Push(owner.DefaultFont);
    }

    private void Tokenize(string rtf)
    {
        Stack<GroupStartNode> groups = new Stack<GroupStartNode>();
        long nextGroup = 0;
        StringBuilder text = new StringBuilder();
        int i = 0;
        while (i < rtf.Length)
        {
            char ch = rtf[i];
            if (ch == '{' || ch == '}' || ch == '\r' || ch == '\n' || ch == ';')
            {
                FlushText(text, groups.Count);
            }
            switch (ch)
            {
                case '{':
                    {
                        GroupStartNode group;
                        if (string.CompareOrdinal(rtf, i + 1, "\\*", 0, 2) == 0)
                        {
                            group = new StarGroupStartNode(nextGroup++);
                            i += 3;
                        }
                        else
                        {
                            group = new GroupStartNode(nextGroup++);
                            i++;
                        }
                        groups.Push(group);
                        Add(group, groups.Count);
                        continue;
                    }
                case '}':
                    if (groups.Count > 0)
                    {
                        GroupStartNode group = groups.Pop();
                        ClosedGroup closed = new ClosedGroup(group);
                        Add(closed, groups.Count);
                    }
                    i++;
                    continue;
                case '\r':
                case '\n':
                    i++;
                    continue;
                case ';':
                    Add(new SemicolonNode(), groups.Count);
                    i++;
                    continue;
                case '\\':
                    i = ReadControl(rtf, i, text, groups.Count);
                    continue;
                default:
                    text.Append(ch);
                    i++;
                    continue;
            }
        }
        FlushText(text, groups.Count);
    }

    // Reads a control word (\name, \nameN) or control symbol (\{ \} \\ \'hh \~ ...) at i.
    private int ReadControl(string rtf, int i, StringBuilder text, int depth)
    {
        i++;
        if (i >= rtf.Length)
            return i;
        char ch = rtf[i];
        if (!char.IsLetter(ch))
        {
            switch (ch)
            {
                case '\'':
                    {
                        int code = Convert.ToInt32(rtf.Substring(i + 1, 2), 16);
                        text.Append(GetEncoding().GetString(new byte[] { (byte)code }));
                        return i + 3;
                    }
                case '~':
                    text.Append('\u00A0');
                    return i + 1;
                case '-':
                case '_':
                    return i + 1;
                case '\r':
                case '\n':
                    FlushText(text, depth);
                    Add(new ControlWordNode("par"), depth);
                    return i + 1;
                default:
                    text.Append(ch);
                    return i + 1;
            }
        }
        int start = i;
        while (i < rtf.Length && char.IsLetter(rtf[i]))
            i++;
        string name = rtf.Substring(start, i - start);
        int paramStart = i;
        if (i < rtf.Length && (rtf[i] == '-' || char.IsDigit(rtf[i])))
        {
            i++;
            while (i < rtf.Length && char.IsDigit(rtf[i]))
                i++;
        }
        RtfNode node;
        if (i > paramStart)
            node = new ControlWordWithParameterNode(name, int.Parse(rtf.Substring(paramStart, i - paramStart)));
        else
            node = new ControlWordNode(name);
        if (i < rtf.Length && rtf[i] == ' ')
            i++;
        if (name == "u" && node is ControlWordWithParameterNode)
        {
            // \uN: a Unicode character, followed by one fallback character that is skipped.
            text.Append((char)(short)((ControlWordWithParameterNode)node).Parameter);
            if (i < rtf.Length && rtf[i] != '\\' && rtf[i] != '{' && rtf[i] != '}')
                i++;
            return i;
        }
        // Text runs on through \uN and control symbols; a control word ends it.
        FlushText(text, depth);
        Add(node, depth);
        return i;
    }

    private void FlushText(StringBuilder text, int depth)
    {
        if (text.Length == 0)
            return;
        Add(new TextNode(text.ToString()), depth);
        text.Length = 0;
    }

    private void Add(RtfNode node, int depth)
    {
        _tokens.Add(node);
        _depths.Add(depth);
    }

    // A group end: reported through its start node, marked closed.
    private sealed class ClosedGroup : RtfNode
    {
        internal ClosedGroup(GroupStartNode start)
        {
            Start = start;
        }

        internal GroupStartNode Start { get; private set; }

        public override TokenKind Kind
        {
            get { return TokenKind.GroupEnd; }
        }
    }

    /// <summary>
    /// Moves to the next token; false at the end of the text. Text tokens are always returned
    /// (includeText is taken as given by the callers). Unless reportIgnorable is set, the start of
    /// an ignorable group ({\*) is reported as an ordinary group start.
    /// </summary>
    internal bool Read(bool includeText, bool reportIgnorable)
    {
        _reportIgnorable = reportIgnorable;
        if (_position + 1 >= _tokens.Count)
        {
            _position = _tokens.Count;
            _current = _tokens.Count;
            return false;
        }
        _position++;
        _current = _position;
        RtfNode token = _tokens[_position];
        ClosedGroup closed = token as ClosedGroup;
        if (closed != null)
            closed.Start.IsClosed = true;
        else if (token is GroupStartNode)
            ((GroupStartNode)token).IsClosed = false;
        depth = _depths[_position];
        nodeStack.Clear();
        nodeStack.Push(closed != null ? closed.Start : token);
        return true;
    }

    internal bool ReadNext(bool includeText, bool reportIgnorable)
    {
        return Read(includeText, reportIgnorable);
    }

    /// <summary>
    /// Steps back one token: the next Read returns the current token again, which stays current
    /// until then.
    /// </summary>
    internal void Unread()
    {
        if (_position >= 0)
            _position--;
    }

    internal void Undo()
    {
        Unread();
    }

    /// <summary>Steps back to just before the start of the group with this id.</summary>
    internal void Rewind(int groupId)
    {
        while (_position >= 0)
        {
            GroupStartNode group = _tokens[_position] as GroupStartNode;
            Unread();
            if (group != null && group.GroupId == groupId)
                return;
        }
    }

    /// <summary>The kind of the current token; a closed group is a group end.</summary>
    internal TokenKind Kind
    {
        get
        {
            if (_current < 0 || _current >= _tokens.Count)
                return TokenKind.None;
            TokenKind kind = _tokens[_current].Kind;
            return kind == TokenKind.StarGroupStart && !_reportIgnorable ? TokenKind.GroupStart : kind;
        }
    }

    internal TokenKind CurrentValueType
    {
        get { return Kind; }
    }

    /// <summary>The control word of the current token, or "".</summary>
    internal string Name
    {
        get { return CurrentName; }
    }

    internal string Keyword
    {
        get { return CurrentName; }
    }

    /// <summary>The current node (the start node for a group end).</summary>
    internal RtfNode Node
    {
        get { return Current; }
    }

    internal RtfNode CurrentNode
    {
        get { return Current; }
    }

    internal new RtfNode CurrentValue
    {
        get { return Current; }
    }

    /// <summary>The text of a text token, or the parameter of a control word.</summary>
    internal string Value
    {
        get { return base.CurrentValue; }
    }

    /// <summary>The group nesting depth after the current token.</summary>
    internal int Index
    {
        get { return depth; }
    }

    /// <summary>The id of the innermost group the current token is in (or starts).</summary>
    internal int GroupId
    {
        get
        {
            int level = 0;
            for (int i = _current; i >= 0; i--)
            {
                if (_tokens[i] is ClosedGroup)
                    level++;
                else if (_tokens[i] is GroupStartNode)
                {
                    if (level == 0)
                        return (int)((GroupStartNode)_tokens[i]).GroupId;
                    level--;
                }
            }
            return -1;
        }
    }

    internal bool IsGroupStart
    {
        get { return Kind == TokenKind.GroupStart || Kind == TokenKind.StarGroupStart; }
    }

    internal bool IsGroupEnd
    {
        get { return Kind == TokenKind.GroupEnd; }
    }

    /// <summary>Whether the current token is inside an ignorable ({\*...}) group.</summary>
    internal bool IsSkipped
    {
        get
        {
            int level = 0;
            for (int i = _current; i >= 0; i--)
            {
                if (_tokens[i] is ClosedGroup)
                    level++;
                else if (_tokens[i] is GroupStartNode)
                {
                    if (level == 0 && _tokens[i] is StarGroupStartNode)
                        return true;
                    if (level > 0)
                        level--;
                }
            }
            return false;
        }
    }

    /// <summary>The font in effect.</summary>
    internal Font CurrentFont
    {
        get { return fontStack.Count > 0 ? fontStack.Peek() : owner.DefaultFont; }
    }

    /// <summary>Drops the fonts pushed since the first one.</summary>
    internal void RestoreFont()
    {
        while (fontStack.Count > 1)
            fontStack.Pop();
    }

    public override void Dispose()
    {
        _tokens.Clear();
        _depths.Clear();
    }
}
