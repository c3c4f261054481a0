/*
 * Base for the drawable shapes: it owns a ChildList of RtfNode2 children, exposed through
 * IElementWriter and IEnumerable, and adds a lazily created fill and three flag-backed switches
 * for selecting, moving and resizing.
 */
using System.Collections;
using System.Drawing;

internal abstract class GroupShape2 : Shape2, IElementWriter, IEnumerable
{
	private ChildList _children;
	private Color _background;
	private FillStyle _fill;

	internal GroupShape2() : this(null)
	{
	}

	internal GroupShape2(Canvas2 owner) : base(owner)
	{
		// The owner may be null or may not be an RtfNode2; in either case the list starts with a
		// null parent until Children attaches one.
		_children = new ChildList(owner as RtfNode2);
		_background = Color.FromArgb(0, 255, 255, 255);
	}

	RtfNode2 IElementWriter.Items
	{
		get { return _children.Items; }
	}

	int IElementWriter.Length
	{
		get { return _children.Length; }
	}

	void IElementWriter.Add(RtfNode2 node)
	{
		_children.Add(node);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return _children.GetEnumerator();
	}

	public ChildList Children
	{
		get
		{
			// On access, attaches the owner as the list's parent once the owner is an RtfNode2;
			// the explicit IElementWriter members and the enumerator skip this step.
			if (_children.Parent == null && Owner is RtfNode2)
			{
				_children.Parent = (RtfNode2)Owner;
			}
			return _children;
		}
		internal set { _children = value; }
	}

	public bool HasFill
	{
		get
		{
			if (_fill != null)
			{
				// A fill counts only if its color is not fully transparent or it has a picture, so
				// the default alpha-0 color with no picture yields false.
				return _fill.Color.A > 0 || _fill.Picture != null;
			}
			return false;
		}
	}

	public FillStyle Fill
	{
		get
		{
			// Reading Fill creates a default FillStyle, and HasFill stays false until that style's
			// color alpha or picture is set.
			if (_fill == null)
			{
				_fill = new FillStyle(this);
			}
			return _fill;
		}
		internal set { _fill = value; }
	}

	/// <summary>
	/// Each of the three switches sets or clears only its own bit in the shared Flags value and
	/// leaves the other bits unchanged.
	/// </summary>
	public bool IsSelectable
	{
		get { return (Flags & ShapeFlags2.Selectable) != 0; }
		set
		{
			if (value)
			{
				Flags |= ShapeFlags2.Selectable;
				return;
			}
			Flags &= ~ShapeFlags2.Selectable;
		}
	}

	public bool IsMovable
	{
		get { return (Flags & ShapeFlags2.Movable) != 0; }
		set
		{
			if (value)
			{
				Flags |= ShapeFlags2.Movable;
				return;
			}
			Flags &= ~ShapeFlags2.Movable;
		}
	}

	public bool IsResizable
	{
		get { return (Flags & ShapeFlags2.Resizable) != 0; }
		set
		{
			if (value)
			{
				Flags |= ShapeFlags2.Resizable;
				return;
			}
			Flags &= ~ShapeFlags2.Resizable;
		}
	}
}
