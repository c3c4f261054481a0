using Microsoft.Win32;
using System;
using C1.C1Preview;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using static C1.C1Preview.Utils;

#region Internal base control classes.
// Internal base control class.
[ToolboxItem(false)]
internal class StyledControlBase : Control
{
	// Forms style.
	internal const FormsStyleEnum DefaultFormsStyle = FormsStyleEnum.Acrobat;

	// Calling SetBounds recursively.
	private int _setBoundsLocksCount;

	// Style.
	private FormsStyleEnum _style;

	// True if mouse is not over the control.
	private bool _isMouseNotEntered = true;

	// Zoom factor.
	private double _zoomFactor = 1;

	// Constructor.
	public StyledControlBase()
	{
		// SystemEvents is static, so this subscription keeps the control alive until Dispose
		// removes the handler.
		SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
	}

	// Dispose model data.
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		// Must stay paired with the constructor subscription, or the static event keeps a
		// reference to a disposed control.
		SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
	}

	// Opportunity to update visual state when user preferences change.
	protected virtual void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
	{
		// Skips appearance updates before a window handle exists; a control without a handle has
		// nothing to redraw.
		if (IsHandleCreated)
			OnAppearanceChanged();
	}

	// Lock (or increment lock) recursively calls while changing control bounds.
	protected void SuspendUpdates()
	{
		// Calls nest: each SuspendUpdates must be matched by one ResumeUpdates, and IsSuspended
		// stays true while the count is above zero.
		_setBoundsLocksCount++;
	}

	// Unlock recursively calls while changing control bounds.
	protected void ResumeUpdates()
	{
		_setBoundsLocksCount--;
	}

	// Adds handlers for control mouse events.
	protected void SubscribeChildEvents(Control control)
	{
		control.MouseDown += HandleChildMouseDown;
		control.MouseUp += HandleChildMouseUp;
		control.Click += HandleChildClick;
		control.MouseEnter += HandleChildMouseEnter;
		control.MouseLeave += HandleChildMouseLeave;
	}

	// Removes handlers for control mouse events that added in SubscribeChildEvents.
	protected void UnsubscribeChildEvents(Control control)
	{
		control.MouseDown -= HandleChildMouseDown;
		control.MouseUp -= HandleChildMouseUp;
		control.Click -= HandleChildClick;
		control.MouseEnter -= HandleChildMouseEnter;
		control.MouseLeave -= HandleChildMouseLeave;
	}

	// Converts mouse args to relative coordinates on child control and call OnMouseDown.
	protected virtual void HandleChildMouseDown(object sender, MouseEventArgs e)
	{
		// Child coordinates are shifted by the child's Left and Top so handlers see points
		// relative to this control. For example, a click at 5,3 in a child at 10,20 arrives as
		// 15,23.
		Control control = sender as Control;
		if (control != null)
			OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + control.Left, e.Y + control.Top, e.Delta));
	}

	// Converts mouse args to relative coordinates on child control and call OnMouseUp.
	protected virtual void HandleChildMouseUp(object sender, MouseEventArgs e)
	{
		Control control = sender as Control;
		if (control != null)
			OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + control.Left, e.Y + control.Top, e.Delta));
	}

	// Call OnClick.
	protected virtual void HandleChildClick(object sender, EventArgs e)
	{
		OnClick(e);
	}

	// Call OnMouseEnter when mouse first entered.
	protected void HandleChildMouseEnter(object sender, EventArgs e)
	{
		// Several children can raise MouseEnter in turn; the flag makes this control raise it only
		// once until the mouse really leaves.
		if (_isMouseNotEntered)
		{
			// Call OnMouseEnter.
			OnMouseEnter(e);
			_isMouseNotEntered = false;
		}
	}

	// Call OnMouseLeave when mouse completely leaved form.
	protected void HandleChildMouseLeave(object sender, EventArgs e)
	{
		// Moving between two children raises MouseLeave on the first, so leave is reported only
		// when the pointer is outside the whole control.
		if (!Functions.IsMouseOnControl(this))
		{
			_isMouseNotEntered = true;

			// Call OnMouseLeave when mouse leaved.
			OnMouseLeave(e);
		}
	}

	// Override for control child controls.
	protected virtual void OnChildKeyDown(KeyEventArgs e)
	{
	}

	// Update all visual state of control.
	protected virtual void OnAppearanceChanged()
	{
	}

	#region Overrides

	// Override for control events and call when mouse enter.
	protected override void OnMouseEnter(EventArgs e)
	{
		// Shares the flag with the child handlers, so entering a child and then this control does
		// not raise MouseEnter twice.
		if (_isMouseNotEntered)
		{
			_isMouseNotEntered = false;
			base.OnMouseEnter(e);
		}
	}

	// Override for control events and call when mouse leave.
	protected override void OnMouseLeave(EventArgs e)
	{
		if (!Functions.IsMouseOnControl(this))
		{
			_isMouseNotEntered = true;
			base.OnMouseLeave(e);
		}
	}

	// Override for control events and call when receive focus.
	protected override void OnEnter(EventArgs e)
	{
		// Repaints so the focused render state is drawn as soon as focus arrives.
		Refresh();
		base.OnEnter(e);
	}

	// Override for control events and call when loose focus.
	protected override void OnLeave(EventArgs e)
	{
		Refresh();
		base.OnLeave(e);
	}

	// Override for control key events property and call OnChildKeyDown for keysHandler.
	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
		OnChildKeyDown(e);
	}
	#endregion

	#region Internal properties
	// True if calls recursively while changing control bounds.
	protected bool IsSuspended
	{
		// Nonzero while any SuspendUpdates call has not yet been matched by a ResumeUpdates call.
		get { return _setBoundsLocksCount != 0; }
	}

	// Support enviroment styles.
	protected CellStyleHelper Renderer
	{
		// A new helper is created on every access for the current style; callers should not rely
		// on keeping state in it.
		get { return CellStyleHelper.Create(_style); }
	}

	// Current render state.
	protected virtual CellState RenderState
	{
		get
		{
			// Flags are OR-ed together, so several states can apply at once. Pressed here only
			// means the pointer is over the control.
			var state = CellState.Normal;

			// Focused state.
			if (Focused)
				state |= CellState.Focused;

			// Disabled state.
			if (!Enabled)
				state |= CellState.Disabled;

			// Pressed state.
			if (Functions.IsMouseOnControl(this))
				state |= CellState.Pressed;

			return state;
		}
	}
	#endregion

	#region Virtuals
	// Sets bounds and zoom factor.
	public virtual void SetBounds(int x, int y, int width, int height, double zoomFactor)
	{
		// Avoid endless operations.
		Rectangle bounds = Bounds;

		// Nothing changed - exit.
		if (x == bounds.X && y == bounds.Y && width == bounds.Width && height == bounds.Height && Math.Abs(zoomFactor - Scale) < 0.000001)
			return;

		// The zoom factor is stored before the bounds change, so layout code triggered by
		// SetBounds already sees the new Scale.
		_zoomFactor = zoomFactor;
		SetBounds(x, y, width, height);

		// Update automatic sizes.
		OnAppearanceChanged();
	}
	#endregion

	#region Properties

	// Zoom factor.
	public double Scale
	{
		get { return _zoomFactor; }
	}

	// Forms style.
	public FormsStyleEnum FormsStyle
	{
		get { return _style; }
		set
		{
			// Do nothing.
			if (_style == value)
				return;

			_style = value;
			OnAppearanceChanged();
		}
	}
	#endregion
}
#endregion
