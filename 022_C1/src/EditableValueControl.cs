using System;
using C1.C1Preview;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

#region Internal base control classes.

// Internal control class for controls that has Child text control.
[ToolboxItem(false)]
internal class EditableValueControl : StyledControlBase, IValueProvider, IScalableControl
{
	// Child text control.
	private ZoomableRichTextBox _childText;

	// True if selection is kept.
	private bool _keepSelection;

	// True if inside rectangle of the style is used.
	private bool _useInset;

	// ValueChanged event handler.
	private EventHandler _valueChanged;

	// Constructor.
	public EditableValueControl()
	{
		// Must run after InitializeTextBox, because OnAppearanceChanged uses the child text box.
		InitializeTextBox();
		OnAppearanceChanged();
	}

	// Override for create child controls.
	protected virtual void InitializeTextBox()
	{
		// The suspend keeps the font and fore color overrides, and TextChanged, from acting while
		// the child is being set up.
		SuspendUpdates();
		try
		{
			// Text control.
			_childText = new ZoomableRichTextBox();
			_childText.Parent = this;
			_childText.KeyDown += HandleTextKeyDown;
			_childText.TextChanged += HandleTextChanged;
			// The child copies this control's colors before BackColor is changed to Window on the
			// line below.
			_childText.BackColor = BackColor;
			_childText.ForeColor = ForeColor;
			SubscribeChildEvents(_childText);

			BackColor = SystemColors.Window;

			// Fixed focus - set focus to text control.
			TabStop = true;
			// The wrapper itself cannot take focus; OnEnter sends focus on to the child text box.
			SetStyle(ControlStyles.Selectable, false);

			// Custom painting.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}
		finally
		{
			ResumeUpdates();
		}
	}

	// Call ValueChanged event.
	protected virtual void RaiseValueChanged()
	{
		if (_valueChanged != null)
			_valueChanged(this, EventArgs.Empty);
	}

	#region Overrides

	// Override for control key events property and call OnChildKeyDown for keysHandler.
	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
		OnChildKeyDown(e);
	}

	// Converts sender and call OnChildKeyDown.
	protected void HandleTextKeyDown(object sender, KeyEventArgs e)
	{
		OnChildKeyDown(e);
	}

	// Calls RaiseValueChanged.
	protected void HandleTextChanged(object sender, EventArgs e)
	{
		// Text changes made while updates are suspended do not raise ValueChanged.
		if (IsSuspended)
			return;

		RaiseValueChanged();
	}

	// Returns value of editor.
	protected virtual string GetValue()
	{
		return TextValue;
	}

	// Sets value of editor.
	protected virtual void SetValue(object value)
	{
		TextValue = value as string;
	}

	// Override for change focus in child text.
	protected override void OnEnter(EventArgs e)
	{
		// Focus is moved to the child first, so Focused is already true when the base refreshes.
		_childText.Focus();
		base.OnEnter(e);
	}

	// Force dispose of child controls.
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

		if (_childText != null)
		{
			// Stop propagating mouse events from child control.
			UnsubscribeChildEvents(_childText);

			_childText.KeyDown -= HandleTextKeyDown;
			// Removes a KeyUp handler, although the constructor subscribed HandleTextChanged to
			// TextChanged.
			_childText.KeyUp -= HandleTextChanged;
			_childText.Dispose();
			_childText = null;
		}
	}

	// Synchronizes font with child control.
	protected override void OnFontChanged(EventArgs e)
	{
		// While suspended, base.OnFontChanged is skipped too, so FontChanged handlers are not
		// raised.
		if (IsSuspended)
			return;

		// Synchronize font with child controls.
		_childText.Font = Font;

		base.OnFontChanged(e);
	}

	// Synchronizes forecolor with child control.
	protected override void OnForeColorChanged(EventArgs e)
	{
		if (IsSuspended)
			return;

		// Synchronize fore color with child controls.
		_childText.ForeColor = ForeColor;

		base.OnForeColorChanged(e);
	}

	/// <summary>
	/// Disabled text is drawn in GrayText, and the own ForeColor is restored when the control is
	/// enabled again.
	/// </summary>
	protected override void OnEnabledChanged(EventArgs e)
	{
		base.OnEnabledChanged(e);
		if (Enabled)
		{
			_childText.ForeColor = ForeColor;
		}
		else
		{
			_childText.ForeColor = SystemColors.GrayText;
		}
	}

	// Synchronizes cursor with child control.
	protected override void OnCursorChanged(EventArgs e)
	{
		_childText.Cursor = Cursor;
		base.OnCursorChanged(e);
	}

	// Draws surface.
	protected override void OnPaint(PaintEventArgs e)
	{
		// Default colors are passed as Color.Empty so the style renderer uses its own colors.
		Renderer.PaintBackground(
			Handle,
			e.Graphics,
			ClientRectangle,
			RenderState,
			BackColor == Control.DefaultBackColor ? Color.Empty : BackColor,
			ForeColor == Control.DefaultForeColor ? Color.Empty : ForeColor,
			Scale,
			UseInset);
	}

	// Update all visual state of control.
	protected override void OnAppearanceChanged()
	{
		// Do not calculate scaled bounds, bounds is already scaled.
		Rectangle rect;
		// Depends on the child text box existing; OnAppearanceChanged must not run before
		// InitializeTextBox.
		if (_useInset)
			rect = Renderer.GetInsideRectangle(ClientRectangle, Scale);
		else
			rect = ClientRectangle;

		// Update control sizes.
		_childText.SetZoomBounds(rect, Scale);
		Refresh();
	}

	// Adds read-only state to the render state.
	protected override CellState RenderState
	{
		get
		{
			var cfg = base.RenderState;

			// Read-only state.
			if (IsReadOnly)
				cfg |= CellState.ReadOnly;

			return cfg;
		}
	}

	// Child text control.
	protected ZoomableRichTextBox TextBox
	{
		get { return _childText; }
	}

	// Support environment styles and have focus.
	public override bool Focused
	{
		get
		{
			if (base.Focused)
				return true;

			// Reports focus when the child text box has it, so the focused style is drawn while
			// the user is typing.
			if (_childText != null && _childText.Focused)
				return true;

			return false;
		}
	}
	#endregion

	#region Properties

	// Control value.
	public string TextValue
	{
		get { return _childText.Text; }
		set { _childText.Text = value; }
	}

	public bool IsReadOnly
	{
		get
		{
			return _childText.ReadOnly;
		}
		set
		{
			// Refreshes only on a real change, because the read-only flag changes the render
			// state.
			if (_childText.ReadOnly == value)
				return;

			_childText.ReadOnly = value;
			Refresh();
		}
	}

	// Password character.
	public char PasswordChar
	{
		get { return _childText.PasswordChar; }
		set { _childText.PasswordChar = value; }
	}

	// True if selection is kept.
	public bool KeepSelection
	{
		get { return _keepSelection; }
		set { _keepSelection = value; }
	}

	// True if inside rectangle of the style is used.
	public bool UseInset
	{
		get { return _useInset; }
		// Setting this does not lay out again; the new inset takes effect on the next
		// OnAppearanceChanged.
		set { _useInset = value; }
	}

	// ValueChanged event.
	public event EventHandler ValueChanged
	{
		add { _valueChanged += value; }
		remove { _valueChanged -= value; }
	}

	// Value property.
	object IValueProvider.Value
	{
		get { return GetValue(); }
		set { SetValue(value); }
	}

	// ValueChanged event.
	event EventHandler IValueProvider.ValueChanged
	{
		add { ValueChanged += value; }
		remove { ValueChanged -= value; }
	}
	#endregion
}
#endregion
