/*
 * Builds and drives the thumbnail strip of a flex viewer pane: each page gets a ThumbnailItem
 * holding a numbered label and a page image, and ThumbnailList hosts these items, tracks a single
 * selected index and turns keys into selection moves. Page images are rendered lazily: when an
 * image is drawn with no cached bitmap, it asks the pane for a thumbnail, and RenderThumbnail
 * later paints the page into an offscreen bitmap and stores it on the PageModel. All drawing
 * shares the pane's screen context and its one SharedBrush, so each step sets the brush color
 * right before filling. Clicking an item, or pressing Escape or Return in the list, leaves
 * thumbnail view through ThumbViewMode, and clicking or Return also navigates with GoToPageIndex.
 */
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Util.DX.DirectWrite;
using C1.WPF.Bitmap;
using C1.WPF.FlexViewer;
using System;
using System.Globalization;

/// <summary>
/// One thumbnail cell. Its children are fixed at construction as label at index 0 and image at
/// index 1, and the Label and Image getters cast by those positions.
/// </summary>
internal class ThumbnailItem : ItemBase
{
	/// <summary>
	/// Page this cell shows; its Index is both the selection key in ThumbnailList and the target
	/// passed to GoToPageIndex.
	/// </summary>
	private PageModel model;

	public ThumbnailItem(C1FlexViewerPane pane, PageModel model)
	{
		this.model = model;
		System.Windows.Thickness padding = pane.ThumbnailPadding;
		base.Padding.Set((float)padding.Left, (float)padding.Top, (float)padding.Right, (float)padding.Bottom);
		this.Spacing = (float)pane.ThumbnailLabelSpacing;
		ThumbnailLabel label = new ThumbnailLabel(this);
		label.RequestedWidth = (float)pane.ThumbnailLabelSize.Width;
		label.RequestedHeight = (float)pane.ThumbnailLabelSize.Height;
		this.Children.Add(label);
		this.Children.Add(new ThumbnailImage(this));
		System.Windows.Size size = pane.ThumbnailImageSize;
		// Goes through UpdateImageSize so the requested size already accounts for the pane's
		// current rotation.
		this.UpdateImageSize((float)size.Width, (float)size.Height);
	}

	internal PageModel Model
	{
		get
		{
			return this.model;
		}
	}

	internal ThumbnailLabel Label
	{
		get
		{
			return (ThumbnailLabel)this.Children[0];
		}
	}

	internal ThumbnailImage Image
	{
		get
		{
			return (ThumbnailImage)this.Children[1];
		}
	}

	/// <summary>
	/// Selection lives on the parent list, not on the item; with no ThumbnailList parent the getter
	/// is false. Assigning false leaves the list's selection as it is.
	/// </summary>
	internal bool Selected
	{
		get
		{
			ThumbnailList list = this.Parent as ThumbnailList;
			return list != null && list.SelectedIndex == this.model.Index;
		}

		set
		{
			ThumbnailList list = this.Parent as ThumbnailList;
			if (value && list != null)
			{
				list.SelectedIndex = this.model.Index;
			}
		}
	}

	internal override bool CanPress
	{
		get
		{
			return true;
		}
	}

	internal override bool CanFocus
	{
		get
		{
			return true;
		}
	}

	internal override bool CanSelect
	{
		get
		{
			return true;
		}
	}

	internal override bool CanDrag
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Reads the pane's mode from e.IsFlagged. When it is set, press, release and click run as
	/// separate events, and a left click leaves thumbnail view and goes to this page. When it is
	/// not set, a left press clears the list selection and shows the pressed state. It then pumps
	/// messages until Clock.Now minus the event timestamp reaches 3000000, and only then navigates.
	/// A double click is marked handled in the flagged branch so it goes no further.
	/// </summary>
	internal override void HandleInput(InputEventArgs e)
	{
		if (e.IsFlagged)
		{
			switch (e.Target)
			{
			case InputEventKind.Pressed:
				// Focus is taken on any button, but only the left button sets the pressed state.
				this.Focus();
				if (e.IsLeftButton)
				{
					this.Pressed = true;
					e.IsHandled = true;
				}
				break;
			case InputEventKind.Released:
				if (e.IsLeftButton)
				{
					this.Pressed = false;
					e.IsHandled = true;
				}
				break;
			case InputEventKind.Click:
				if (e.IsLeftButton)
				{
					C1FlexViewerPane pane = (C1FlexViewerPane)this.Pane;
					pane.ThumbViewMode = false;
					pane.GoToPageIndex(this.model.Index);
					e.IsHandled = true;
				}
				break;
			case InputEventKind.DoubleClick:
				e.IsHandled = true;
				break;
			}
		}
		else if (e.Target == InputEventKind.Pressed && e.IsLeftButton)
		{
			ThumbnailList list = this.Parent as ThumbnailList;
			if (list != null)
			{
				list.SelectedIndex = -1;
			}
			this.Pressed = true;
			long start = e.Timestamp;
			// Keeps the UI responsive, so the pressed look is painted, while this handler holds
			// the call until the wait ends.
			do
			{
				MessagePump.DoEvents();
			}
			while (Clock.Now() - start < 3000000L);
			this.Pressed = false;
			C1FlexViewerPane pane = (C1FlexViewerPane)this.Pane;
			pane.ThumbViewMode = false;
			pane.GoToPageIndex(this.model.Index);
			e.IsHandled = true;
		}
		base.HandleInput(e);
	}

	internal void SetLabelSize(float width, float height)
	{
		ThumbnailLabel label = this.Label;
		label.RequestedWidth = width;
		label.RequestedHeight = height;
	}

	/// <summary>
	/// Drops the cached label layout, which captured the label's inner size when it was built, so
	/// the next draw rebuilds it at the current size.
	/// </summary>
	internal void ReleaseLabel()
	{
		this.Label.DisposeTextLayout();
	}

	/// <summary>
	/// For quarter turns the requested width and height are swapped, so a 100x140 request becomes a
	/// 140x100 image box and the rotated page still fits.
	/// </summary>
	internal void UpdateImageSize(float width, float height)
	{
		ThumbnailImage image = this.Image;
		switch (this.model.Pane.RotateView)
		{
		case FlexViewerRotateView.NoRotation:
		case FlexViewerRotateView.Rotation180:
			image.RequestedWidth = width;
			image.RequestedHeight = height;
			break;
		case FlexViewerRotateView.Rotation90Clockwise:
		case FlexViewerRotateView.Rotation90CounterClockwise:
			image.RequestedWidth = height;
			image.RequestedHeight = width;
			break;
		}
		image.InvalidateLayout();
	}

	/// <summary>
	/// Paints the cell background behind hover, press or selection. Hover and press take precedence
	/// over selection. Any state whose color has zero alpha paints nothing.
	/// </summary>
	internal override void DrawSelection(float x, float y, RectF clip)
	{
		bool highlighted = this.HasState(HoverFlag | PressedFlag);
		if (!highlighted && !this.Selected)
		{
			return;
		}
		RectF bounds = this.Bounds;
		bounds.Offset(x, y);
		clip.IntersectFast(ref bounds);
		if (!clip.HasSpace)
		{
			return;
		}
		PaneBase paneBase = this.Pane;
		DeviceContext context = paneBase.ScreenContext;
		C1FlexViewerPane pane = (C1FlexViewerPane)paneBase;
		SolidColorBrush brush = paneBase.SharedBrush;
		if (highlighted)
		{
			System.Windows.Media.Color color = pane.ThumbnailHoverColor;
			if (color.A == 0)
			{
				return;
			}
			brush.SetColor(new ColorF(color));
			context.FillRectangle(clip, brush);
			// A pressed cell keeps the flat hover fill; only an unpressed hover also gets the
			// inner color.
			if (this.Pressed)
			{
				return;
			}
			if (pane.ThumbnailHoverInnerColor.A == 0)
			{
				return;
			}
			// Negative inflate shrinks the rectangle on every side; at ScaleAverage 1.5 the inner
			// fill sits 7.5 pixels inside the hover fill.
			float inset = DpiScale.ScaleAverage * -5f;
			bounds.Inflate(inset, inset);
			clip.IntersectFast(ref bounds);
			if (!clip.HasSpace)
			{
				return;
			}
			brush.SetColor(new ColorF(pane.ThumbnailHoverInnerColor));
		}
		else
		{
			System.Windows.Media.Color color = pane.ThumbnailSelectedColor;
			if (color.A == 0)
			{
				return;
			}
			brush.SetColor(new ColorF(color));
		}
		// Reached for the selected color and for the inner hover color; in both cases the clip was
		// already narrowed to the bounds.
		context.FillRectangle(clip, brush);
	}

	/// <summary>
	/// Shows the page number as centered bold text, with a DirectWrite layout that is created on
	/// first draw and kept until disposed.
	/// </summary>
	internal class ThumbnailLabel : ContentItem
	{
		private ThumbnailItem owner;

		/// <summary>
		/// Built from InnerWidth and InnerHeight at creation time, so it must be disposed when
		/// those change.
		/// </summary>
		private TextLayout1 textLayout;

		internal ThumbnailLabel(ThumbnailItem owner)
		{
			this.owner = owner;
		}

		public override void Dispose()
		{
			base.Dispose();
			this.DisposeTextLayout();
		}

		internal override void DiscardDeviceIndependentResources()
		{
			base.DiscardDeviceIndependentResources();
			this.DisposeTextLayout();
		}

		/// <summary>
		/// The field is cleared before Dispose is called, so repeated calls, from Dispose, from the
		/// discard hook or from ReleaseLabel, do nothing after the first.
		/// </summary>
		internal void DisposeTextLayout()
		{
			if (this.textLayout != null)
			{
				TextLayout1 layout = this.textLayout;
				this.textLayout = null;
				layout.Dispose();
			}
		}

		internal override void DrawContent(float x, float y, RectF clip)
		{
			RectF bounds = this.Bounds;
			bounds.Offset(x, y);
			clip.IntersectFast(ref bounds);
			if (!clip.HasSpace)
			{
				return;
			}
			PaneBase paneBase = this.Pane;
			DeviceContext context = paneBase.ScreenContext;
			C1FlexViewerPane pane = (C1FlexViewerPane)paneBase;
			if (this.textLayout == null)
			{
				C1.Util.DX.DirectWrite.Factory1 factory = paneBase.TextFactory;
				CultureInfo culture = CultureInfo.CurrentUICulture;
				// The font size setting is in points and is converted to 96-per-inch units, so 9
				// points becomes a 12-unit font.
				TextFormat textFormat = factory.CreateTextFormat("Segoe UI", null, FontWeight.Bold, FontStyle.Normal, FontStretch.Normal, (float)pane.ThumbnailLabelFontSize * 96f / 72f, culture.Name);
				// Labels are one-based: the page with Index 0 shows "1", formatted for the current
				// UI culture.
				this.textLayout = TextLayout1.Create(factory, (this.owner.Model.Index + 1).ToString(culture), textFormat, this.InnerWidth, this.InnerHeight);
				this.textLayout.SetTextAlignment(TextAlignment.Center);
				this.textLayout.SetParagraphAlignment(ParagraphAlignment.Center);
				// The layout keeps what it needs from the format, so the format is released right
				// after the layout is configured.
				textFormat.Dispose();
			}
			SolidColorBrush brush = paneBase.SharedBrush;
			// Every exit after this push passes the matching PopAxisAlignedClip at the end.
			context.PushAxisAlignedClip(clip, AntialiasMode.Aliased);
			if (pane.ThumbnailLabelBackground.A != 0)
			{
				brush.SetColor(new ColorF(pane.ThumbnailLabelBackground));
				context.FillRectangle(clip, brush);
			}
			if (pane.ThumbnailLabelForeground.A != 0)
			{
				float scale = this.PixelScale;
				// Text is drawn in scaled units; dividing the bounds by the same scale keeps the
				// origin in place, so with PixelScale 2 an X of 40 becomes 20 and maps back to 40.
				context.Transform = Matrix3x2.Scale(scale);
				bounds.Scale(1f / scale);
				brush.SetColor(new ColorF(pane.ThumbnailLabelForeground));
				// Reading direction is set on every draw because IsRightToLeft can change while
				// the cached layout lives on.
				this.textLayout.SetReadingDirection((!this.IsRightToLeft) ? ReadingDirection.LeftToRight : ReadingDirection.RightToLeft);
				context.DrawTextLayout(new Point2F(bounds.X, bounds.Y), this.textLayout, brush, DrawTextOptions.None);
				context.Transform = Matrix3x2.Identity;
			}
			context.PopAxisAlignedClip();
		}
	}

	/// <summary>
	/// Draws the page preview from the bitmap cached on the PageModel, and fills that cache through
	/// RenderThumbnail when asked.
	/// </summary>
	internal class ThumbnailImage : ContentItem
	{
		private ThumbnailItem owner;

		internal ThumbnailImage(ThumbnailItem owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Renders the page into an offscreen target at the largest scale that fits the image box.
		/// The result is imported as a C1Bitmap and stored with SetThumbnail. A zero-sized box or a
		/// zero-sized page leaves the model unchanged.
		/// </summary>
		internal void RenderThumbnail()
		{
			PageModel page = this.owner.Model;
			float pageHeight = page.Height;
			float pageWidth = page.Width;
			RectF bounds = this.Bounds;
			// Rounds to the nearest pixel, so 99.6 becomes 100.
			int width = (int)(bounds.Width + 0.5f);
			int height = (int)(bounds.Height + 0.5f);
			if (width == 0 || height == 0 || pageHeight == 0f || pageWidth == 0f)
			{
				return;
			}
			PaneBase paneBase = this.Pane;
			C1FlexViewerPane pane = (C1FlexViewerPane)paneBase;
			float scale = 0f;
			switch (pane.RotateView)
			{
			case FlexViewerRotateView.NoRotation:
			case FlexViewerRotateView.Rotation180:
				// Fit scale: a 100x140 box and a 612x792 page give min(0.163, 0.177), so the page
				// is drawn at about 0.163.
				scale = Math.Min(bounds.Width / pageWidth, bounds.Height / pageHeight);
				break;
			case FlexViewerRotateView.Rotation90Clockwise:
			case FlexViewerRotateView.Rotation90CounterClockwise:
				scale = Math.Min(bounds.Height / pageWidth, bounds.Width / pageHeight);
				// The bitmap is kept in unrotated page orientation, so for quarter turns its pixel
				// size is swapped; DrawContent applies the rotation later.
				int swap = width;
				width = height;
				height = swap;
				break;
			}
			DeviceContext context = paneBase.OffscreenContext;
			BitmapProperties1 properties = new BitmapProperties1(new C1.Util.DX.Direct2D.PixelFormat(C1.Util.DX.DXGI.Format.B8G8R8A8_UNorm, AlphaMode.Premultiplied), 96f, 96f, BitmapOptions.Target);
			Bitmap1 bitmap = Bitmap1.Create(context, new Size2L(width, height), null, 0, properties);
			context.SetTarget(bitmap);
			context.BeginDraw();
			context.Clear(new ColorF(pane.PageColor));
			context.Transform = Matrix3x2.Scale(scale);
			page.Draw(context);
			context.Transform = Matrix3x2.Identity;
			// When EndDraw reports failure the bitmap is discarded and no thumbnail is stored, so
			// a later draw asks for one again.
			if (!context.EndDraw(true))
			{
				bitmap.Dispose();
				bitmap = null;
			}
			context.SetTarget(null);
			if (bitmap != null)
			{
				C1Bitmap thumbnail = new C1Bitmap(paneBase.ImagingFactory);
				// The Direct2D bitmap is only needed for this copy and is disposed right after it.
				thumbnail.Import(bitmap, context, new RectL(width, height));
				bitmap.Dispose();
				this.owner.Model.SetThumbnail(thumbnail);
			}
		}

		/// <summary>
		/// Fills the background and draws the cached page bitmap, rotated and translated into the
		/// box. With no cached bitmap it requests a render and shows only the background.
		/// </summary>
		internal override void DrawContent(float x, float y, RectF clip)
		{
			RectF bounds = this.Bounds;
			bounds.Offset(x, y);
			clip.IntersectFast(ref bounds);
			if (!clip.HasSpace)
			{
				return;
			}
			PaneBase paneBase = this.Pane;
			C1FlexViewerPane pane = (C1FlexViewerPane)paneBase;
			DeviceContext context = paneBase.ScreenContext;
			SolidColorBrush brush = paneBase.SharedBrush;
			context.PushAxisAlignedClip(clip, AntialiasMode.Aliased);
			if (pane.ThumbnailImageBackground.A != 0)
			{
				brush.SetColor(new ColorF(pane.ThumbnailImageBackground));
				context.FillRectangle(clip, brush);
			}
			PageModel page = this.owner.Model;
			Bitmap1 bitmap = this.owner.Model.GetThumbnailBitmap(context);
			if (bitmap == null)
			{
				// The clip must be popped on this early return too, to balance the push above.
				context.PopAxisAlignedClip();
				// A render is requested only for pages that have a Document to draw from.
				if (page.Document != null)
				{
					pane.RequestThumbnail(this.owner);
				}
				return;
			}
			Matrix3x2 translation = Matrix3x2.Identity;
			Matrix3x2 rotation = Matrix3x2.Identity;
			// Becomes the on-screen width of the fitted page, which is used below to center the
			// bitmap across the box.
			float imageWidth = page.Width;
			float width = bounds.Width;
			float height = bounds.Height;
			clip.Offset(-bounds.Left, -bounds.Top);
			switch (pane.RotateView)
			{
			case FlexViewerRotateView.NoRotation:
				imageWidth *= Math.Min(bounds.Width / imageWidth, bounds.Height / page.Height);
				translation = Matrix3x2.Translation(bounds.Left, bounds.Top);
				bounds = new RectF(0f, 0f, width, height);
				break;
			case FlexViewerRotateView.Rotation90Clockwise:
				imageWidth *= Math.Min(bounds.Height / imageWidth, bounds.Width / page.Height);
				// For a clockwise quarter turn the origin moves to the box's top right corner, and
				// the local box becomes height by width so the bitmap fills it after rotation.
				translation = Matrix3x2.Translation(bounds.Right, bounds.Top);
				rotation = Matrix3x2.Rotation(90f);
				clip = new RectF(clip.Top, width - clip.Right, clip.Height, clip.Width);
				bounds = new RectF(0f, 0f, height, width);
				break;
			case FlexViewerRotateView.Rotation90CounterClockwise:
				imageWidth *= Math.Min(bounds.Height / imageWidth, bounds.Width / page.Height);
				translation = Matrix3x2.Translation(bounds.Left, bounds.Bottom);
				rotation = Matrix3x2.Rotation(-90f);
				clip = new RectF(height - clip.Bottom, clip.Left, clip.Height, clip.Width);
				bounds = new RectF(0f, 0f, height, width);
				break;
			case FlexViewerRotateView.Rotation180:
				imageWidth *= Math.Min(bounds.Width / imageWidth, bounds.Height / page.Height);
				translation = Matrix3x2.Translation(bounds.Right, bounds.Bottom);
				rotation = Matrix3x2.Rotation(180f);
				clip = new RectF(width - clip.Right, height - clip.Bottom, width, height);
				bounds = new RectF(0f, 0f, width, height);
				break;
			}
			// Rotation is applied first, then translation, so the bitmap turns about the local
			// origin before moving to the chosen corner.
			context.Transform = Matrix3x2.Multiply(ref rotation, ref translation);
			float left = bounds.Left;
			// Centers a narrower page: with a 140-wide box and a 100-wide image the bitmap starts
			// 20 units in.
			if (bounds.Width > imageWidth)
			{
				left += (bounds.Width - imageWidth) * 0.5f;
			}
			context.DrawBitmap(bitmap, new RectF(left, bounds.Top, bounds.Width, bounds.Height), 1f, BitmapInterpolationMode.Linear);
			// The bitmap obtained for this draw is disposed once drawn, and the transform is reset
			// before the clip is popped.
			bitmap.Dispose();
			context.Transform = Matrix3x2.Identity;
			context.PopAxisAlignedClip();
		}
	}
}

/// <summary>
/// Container of thumbnail items that owns the selected index and maps arrow, Home, End and paging
/// keys onto it. Geometry searches use each child's Left, Top and bounds, and expect children in
/// page order.
/// </summary>
internal class ThumbnailList : ItemsControlBase
{
	private C1FlexViewerPane pane;

	/// <summary>
	/// -1 means nothing is selected.
	/// </summary>
	private int selectedIndex = -1;

	public ThumbnailList(C1FlexViewerPane fvp)
	{
		this.pane = fvp;
	}

	internal int SelectedIndex
	{
		get
		{
			return this.selectedIndex;
		}

		set
		{
			// Only the upper end is clamped: with 10 children, 12 becomes 9, and with no children
			// any value becomes -1.
			value = Math.Min(value, this.Children.Count - 1);
			if (this.selectedIndex == value)
			{
				return;
			}
			this.selectedIndex = value;
			if (value >= 0)
			{
				// Scrolls the new selection into view with the pane's item spacing as margins.
				this.pane.Scroller.ScrollIntoView(this.Children[value], (float)this.pane.ItemSpacing.Width, (float)this.pane.ItemSpacing.Height, -1f, -1f);
			}
			if (this.pane.FocusedItem != null)
			{
				// Hides the focus cue so it does not show alongside the selection highlight.
				this.pane.FocusedItem.ShowFocusCue = false;
			}
			this.Invalidate();
		}
	}

	internal override bool IsSelectable
	{
		get
		{
			return true;
		}
	}

	internal override bool Focusable
	{
		get
		{
			return true;
		}
	}

	internal override bool CanPress
	{
		get
		{
			return true;
		}
	}

	internal override bool CanFocus
	{
		get
		{
			return true;
		}
	}

	internal override bool CanNavigate
	{
		get
		{
			return true;
		}
	}

	internal override void OnKeyDown(KeyEventArgs2 e)
	{
		int index = this.SelectedIndex;
		// With vertical scrolling, rows are stepped with Up and Down by geometry, and Left and
		// Right step by index. With horizontal scrolling the roles swap. Right-to-left layout
		// mirrors Left and Right.
		bool vertical = this.pane.ThumbnailScrollDirection == FlexViewerThumbScrollDirection.Vertical;
		KeyCode key = e.ModifiedKey;
		switch (key)
		{
		default:
			// Besides Escape, only this combined key code leaves thumbnail view; any other
			// unlisted key is left unhandled.
			if (key != (KeyCode.cx | KeyCode.gl))
			{
				return;
			}
			this.pane.ThumbViewMode = false;
			e.IsHandled = true;
			return;
		case KeyCode.Escape:
			this.pane.ThumbViewMode = false;
			e.IsHandled = true;
			return;
		case KeyCode.Return:
			if (index >= 0)
			{
				this.pane.ThumbViewMode = false;
				this.pane.GoToPageIndex(index);
			}
			e.IsHandled = true;
			return;
		case KeyCode.Home:
			this.SelectedIndex = 0;
			e.IsHandled = true;
			return;
		case KeyCode.End:
			this.SelectedIndex = this.Children.Count - 1;
			e.IsHandled = true;
			return;
		case KeyCode.Up:
			if (index <= 0)
			{
				this.SelectedIndex = 0;
			}
			else if (!vertical)
			{
				this.SelectedIndex = index - 1;
			}
			else
			{
				this.SelectNearestInPreviousRow(index);
			}
			e.IsHandled = true;
			return;
		case KeyCode.Down:
			if (index < 0)
			{
				this.SelectedIndex = 0;
			}
			else if (!vertical)
			{
				// Stepping past the last child is safe because the SelectedIndex setter clamps to
				// Count - 1.
				this.SelectedIndex = index + 1;
			}
			else
			{
				this.SelectNearestInNextRow(index);
			}
			e.IsHandled = true;
			return;
		case KeyCode.Left:
			if (index < 0)
			{
				this.SelectedIndex = 0;
			}
			else if (!this.IsRightToLeft)
			{
				if (!vertical)
				{
					this.SelectNearestInPreviousColumn(index);
				}
				else if (index > 0)
				{
					this.SelectedIndex = index - 1;
				}
			}
			else if (!vertical)
			{
				this.SelectNearestInNextColumn(index);
			}
			else
			{
				this.SelectedIndex = index + 1;
			}
			e.IsHandled = true;
			return;
		case KeyCode.Right:
			if (index < 0)
			{
				this.SelectedIndex = 0;
			}
			else if (!this.IsRightToLeft)
			{
				if (!vertical)
				{
					this.SelectNearestInNextColumn(index);
				}
				else
				{
					this.SelectedIndex = index + 1;
				}
			}
			else if (!vertical)
			{
				this.SelectNearestInPreviousColumn(index);
			}
			else if (index > 0)
			{
				this.SelectedIndex = index - 1;
			}
			e.IsHandled = true;
			return;
		case KeyCode.Prior:
			if (index < 0)
			{
				this.SelectedIndex = 0;
			}
			else if (!vertical)
			{
				this.PageUpHorizontal(index);
			}
			else
			{
				this.PageUpVertical(index);
			}
			e.IsHandled = true;
			return;
		case KeyCode.Next:
			if (index < 0)
			{
				this.SelectedIndex = 0;
			}
			else if (!vertical)
			{
				this.PageDownHorizontal(index);
			}
			else
			{
				this.PageDownVertical(index);
			}
			e.IsHandled = true;
			break;
		case KeyCode.Convert:
		case KeyCode.NonConvert:
		case KeyCode.Accept:
		case KeyCode.ModeChange:
		case KeyCode.Space:
			break;
		}
	}

	/// <summary>
	/// Skips the items sharing the current Left, then among the contiguous items of the column
	/// before it picks the one whose center is nearest by squared distance. Ties keep the higher
	/// index because the comparison is strict. When no earlier column exists the selection stays.
	/// </summary>
	private void SelectNearestInPreviousColumn(int index)
	{
		ItemList items = this.Children;
		float left = items[index].Left;
		Point2F center = items[index].Bounds.Center;
		index--;
		while (index >= 0 && items[index].Left == left)
		{
			index--;
		}
		if (index < 0)
		{
			return;
		}
		float distance = center.DistanceSquared(items[index].Bounds.Center);
		left = items[index].Left;
		for (int i = index - 1; i >= 0 && items[i].Left == left; i--)
		{
			float candidate = center.DistanceSquared(items[i].Bounds.Center);
			if (distance > candidate)
			{
				distance = candidate;
				index = i;
			}
		}
		this.SelectedIndex = index;
	}

	/// <summary>
	/// Mirror of the previous-column search, scanning forward; past the last column nothing
	/// changes.
	/// </summary>
	private void SelectNearestInNextColumn(int index)
	{
		ItemList items = this.Children;
		float left = items[index].Left;
		Point2F center = items[index].Bounds.Center;
		index++;
		while (index < items.Count && items[index].Left == left)
		{
			index++;
		}
		if (index >= items.Count)
		{
			return;
		}
		float distance = center.DistanceSquared(items[index].Bounds.Center);
		left = items[index].Left;
		for (int i = index + 1; i < items.Count && items[i].Left == left; i++)
		{
			float candidate = center.DistanceSquared(items[i].Bounds.Center);
			if (distance > candidate)
			{
				distance = candidate;
				index = i;
			}
		}
		this.SelectedIndex = index;
	}

	/// <summary>
	/// Same nearest-center search as the column versions, but it groups items by equal Top to find
	/// the previous row.
	/// </summary>
	private void SelectNearestInPreviousRow(int index)
	{
		ItemList items = this.Children;
		float top = items[index].Top;
		Point2F center = items[index].Bounds.Center;
		index--;
		while (index >= 0 && items[index].Top == top)
		{
			index--;
		}
		if (index < 0)
		{
			return;
		}
		float distance = center.DistanceSquared(items[index].Bounds.Center);
		top = items[index].Top;
		for (int i = index - 1; i >= 0 && items[i].Top == top; i--)
		{
			float candidate = center.DistanceSquared(items[i].Bounds.Center);
			if (distance > candidate)
			{
				distance = candidate;
				index = i;
			}
		}
		this.SelectedIndex = index;
	}

	/// <summary>
	/// Forward row search; when the current row is the last, the selection does not move.
	/// </summary>
	private void SelectNearestInNextRow(int index)
	{
		ItemList items = this.Children;
		float top = items[index].Top;
		Point2F center = items[index].Bounds.Center;
		index++;
		while (index < items.Count && items[index].Top == top)
		{
			index++;
		}
		if (index >= items.Count)
		{
			return;
		}
		float distance = center.DistanceSquared(items[index].Bounds.Center);
		top = items[index].Top;
		for (int i = index + 1; i < items.Count && items[i].Top == top; i++)
		{
			float candidate = center.DistanceSquared(items[i].Bounds.Center);
			if (distance > candidate)
			{
				distance = candidate;
				index = i;
			}
		}
		this.SelectedIndex = index;
	}

	/// <summary>
	/// Steps back by one visible width. pageSize is the scroller width less one item spacing
	/// converted to pixels. The walk moves back while the span from the anchor edge to the
	/// candidate's far edge fits in pageSize. It lands on the first item that does not fit, then
	/// moves to the lowest index sharing that item's Left. Example: pageSize 500, columns 100 wide,
	/// anchor Right 700; columns at Left 200 and up fit, so it stops in the column at Left 100 and
	/// picks its first item.
	/// </summary>
	private void PageUpHorizontal(int index)
	{
		ItemList items = this.Children;
		float pageSize = this.pane.Scroller.Width - (float)this.pane.ItemSpacing.Width * this.pane.Scroller.PixelScale;
		if (!this.IsRightToLeft)
		{
			float right = items[index].Right;
			index--;
			while (index >= 0 && right - items[index].Left <= pageSize)
			{
				index--;
			}
		}
		else
		{
			float left = items[index].Left;
			index--;
			while (index >= 0 && items[index].Right - left <= pageSize)
			{
				index--;
			}
		}
		if (index < 0)
		{
			index = 0;
		}
		else
		{
			float columnLeft = items[index].Left;
			index--;
			while (index >= 0 && items[index].Left == columnLeft)
			{
				index--;
			}
			// The loop overshoots by one, so this steps back to the first item of the column.
			index++;
		}
		this.SelectedIndex = index;
	}

	/// <summary>
	/// Walks forward while the candidate's far edge stays within pageSize of the anchor. The index
	/// may end at Count, which the SelectedIndex setter clamps to the last child.
	/// </summary>
	private void PageDownHorizontal(int index)
	{
		ItemList items = this.Children;
		float pageSize = this.pane.Scroller.Width - (float)this.pane.ItemSpacing.Width * this.pane.Scroller.PixelScale;
		if (!this.IsRightToLeft)
		{
			float left = items[index].Left;
			index++;
			while (index < items.Count && items[index].Right - left <= pageSize)
			{
				index++;
			}
		}
		else
		{
			float right = items[index].Right;
			index++;
			while (index < items.Count && right - items[index].Left <= pageSize)
			{
				index++;
			}
		}
		this.SelectedIndex = index;
	}

	/// <summary>
	/// Vertical version of the horizontal page-up: it spans from the current Bottom to each earlier
	/// Top, then moves to the first item of the row it stopped in.
	/// </summary>
	private void PageUpVertical(int index)
	{
		ItemList items = this.Children;
		float pageSize = this.pane.Scroller.Height - (float)this.pane.ItemSpacing.Height * this.pane.Scroller.PixelScale;
		float bottom = items[index].Bottom;
		index--;
		while (index >= 0 && bottom - items[index].Top <= pageSize)
		{
			index--;
		}
		if (index < 0)
		{
			index = 0;
		}
		else
		{
			float rowTop = items[index].Top;
			index--;
			while (index >= 0 && items[index].Top == rowTop)
			{
				index--;
			}
			index++;
		}
		this.SelectedIndex = index;
	}

	/// <summary>
	/// Forward page step by height; running off the end gives Count, which the setter clamps.
	/// </summary>
	private void PageDownVertical(int index)
	{
		ItemList items = this.Children;
		float pageSize = this.pane.Scroller.Height - (float)this.pane.ItemSpacing.Height * this.pane.Scroller.PixelScale;
		float top = items[index].Top;
		index++;
		while (index < items.Count && items[index].Bottom - top <= pageSize)
		{
			index++;
		}
		this.SelectedIndex = index;
	}

	internal override void HandleInput(InputEventArgs e)
	{
		// Any press on the list takes focus, so the key handling above receives keys.
		if (e.Target == InputEventKind.Pressed)
		{
			this.Focus();
		}
		base.HandleInput(e);
	}
}
