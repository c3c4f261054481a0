/*
 * Defines the node types kept on the readers' node stack. Each node reports a TokenKind and turns
 * back into RTF text through ToString. Group-start nodes carry a group id and a closed flag, so
 * one node prints as either the opening or the closing brace. ValueNode.Value gives a node's
 * payload: the integer for a parameterized control word, the string for text, and null for
 * anything else.
 */
using System;

//
// base of all nodes produced while reading RTF
//
internal abstract class RtfNode
{
	int _index;

	public abstract TokenKind Kind
	{
		get;
	}

	public RtfNode()
	{
		// -1 means no index has been assigned; RtfReaderBase.Level checks for -1 and falls back to
		// the node-stack count.
		_index = -1;
	}

	internal int Index
	{
		get { return _index; }
		set { _index = value; }
	}
}


internal class NewLineNode : RtfNode
{
	public override TokenKind Kind
	{
		get { return TokenKind.NewLine; }
	}

	public override string ToString()
	{
		return Environment.NewLine;
	}
}


internal class SemicolonNode : RtfNode
{
	public override TokenKind Kind
	{
		get { return TokenKind.Semicolon; }
	}

	public override string ToString()
	{
		return ";";
	}
}


internal class GroupStartNode : RtfNode
{
	long _groupId;
	bool _isClosed;

	public GroupStartNode(long groupId)
	{
		this._groupId = groupId;
		_isClosed = false;
	}

	internal long GroupId
	{
		get { return this._groupId; }
	}

	internal bool IsClosed
	{
		get { return _isClosed; }
		set { _isClosed = value; }
	}

	public override TokenKind Kind
	{
		get { return TokenKind.GroupStart; }
	}

	public override string ToString()
	{
		// The same node prints "{" until IsClosed is set to true and "}" afterwards, so the output
		// depends on when ToString is called.
		if (!_isClosed)
			return "{";
		return "}";
	}
}


internal class StarGroupStartNode : GroupStartNode
{
	public StarGroupStartNode(long groupId) : base(groupId)
	{
	}

	public override TokenKind Kind
	{
		get { return TokenKind.StarGroupStart; }
	}

	public override string ToString()
	{
		// The open form writes a brace, a star and a trailing backslash, so the next control word
		// name follows it directly.
		if (!IsClosed)
			return "{\\*\\";
		return "}";
	}
}


internal abstract class ValueNode : RtfNode
{
	public object Value
	{
		get
		{
			// A plain ControlWordNode passes both checks and gets null. A parameter node yields
			// its int, boxed.
			ControlWordWithParameterNode parameterNode = this as ControlWordWithParameterNode;
			if (parameterNode != null)
				return parameterNode.Parameter;

			TextNode textNode = this as TextNode;
			if (textNode != null)
				return textNode.Text;

			return null;
		}
	}
}


internal class TextNode : ValueNode
{
	string _text;

	public TextNode(string text)
	{
		_text = text;
	}

	public string Text
	{
		get { return _text; }
	}

	public override TokenKind Kind
	{
		get { return TokenKind.Text; }
	}

	public override string ToString()
	{
		return _text;
	}
}


internal class ControlWordNode : ValueNode
{
	string _name;

	public ControlWordNode(string name)
	{
		_name = name;
	}

	public string Name
	{
		get { return _name; }
	}

	public override TokenKind Kind
	{
		get { return TokenKind.Element; }
	}

	public override string ToString()
	{
		return _name;
	}
}


internal class ControlWordWithParameterNode : ControlWordNode
{
	int _parameter;

	public ControlWordWithParameterNode(string name, int parameter) : base(name)
	{
		_parameter = parameter;
	}

	public int Parameter
	{
		get { return _parameter; }
	}

	public override TokenKind Kind
	{
		get { return TokenKind.Property; }
	}

	public override string ToString()
	{
		// The name and parameter are joined with no separator, so name "fs" with parameter 24
		// gives "fs24".
		return this.Name.ToString() + _parameter.ToString();
	}
}
