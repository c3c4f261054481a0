/*
 * Turns EMF records read during metafile playback into hyperlink areas, form fields and registered
 * fonts on a RenderContext. RenderEmfPlusRecord handles one record per call. GDI comment records
 * carry tagged payloads that open a pending link, close one, or describe a form field, while
 * bitmap, shape and text records report their bounds as areas of the innermost open link. Open
 * links sit on a stack so they can nest; closing a link turns its areas into hyperlinks, using a
 * URL from CreateURIFromHyperlink. The link stack, action list and font creator are passed by ref
 * and created on first need, so the caller must carry them across every record of one metafile.
 */
using C1.C1Preview;
using C1.Util.Win;
using C1.WPF.Pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

internal static class MetafileRenderHelpers
{
	/// <summary>
	/// A link opened by a GDI comment and not yet closed: its parsed target, whether the comment
	/// gave an explicit rectangle, and the device-space areas collected for it so far.
	/// </summary>
	internal class PendingLink
	{
		internal bool HasRect;

		internal C1Hyperlink Target;

		/// <summary>
		/// Each area becomes one hyperlink with the link's URL when the link is closed.
		/// </summary>
		internal List<RectangleF> Regions;

		internal PendingLink()
		{
			Regions = new List<RectangleF>();
		}
	}
	
	/// <summary>
	/// Adds a rectangle to the innermost open link, the top of the stack, and cuts it out of every
	/// enclosing link, so the areas of an inner link are not also covered by the links around it.
	/// </summary>
	private static void BuildHyperlinkRects(RectangleF rectangle, Stack<PendingLink> hyperlinksStack)
	{
		if (hyperlinksStack == null || hyperlinksStack.Count <= 0)
		{
			return;
		}
		PendingLink hyperlinkInfo = hyperlinksStack.Peek();
		bool alreadyCovered = false;
		foreach (RectangleF item in hyperlinkInfo.Regions)
		{
			// A rectangle that already lies inside one of the innermost link's areas adds nothing.
			if (item.Contains(rectangle))
			{
				alreadyCovered = true;
				break;
			}
		}
		if (alreadyCovered)
		{
			return;
		}
		// ToArray copies the stack so outer links' regions can be edited while iterating. Only the
		// first region of each outer link that meets the rectangle is carved, because the break
		// ends the scan right after the Remove.
		foreach (PendingLink outerLink in hyperlinksStack.ToArray())
		{
			if (outerLink == hyperlinkInfo)
			{
				continue;
			}
			foreach (RectangleF region in outerLink.Regions)
			{
				RectangleF overlap = RectangleF.Intersect(region, rectangle);
				if (!overlap.IsEmpty)
				{
					// The region is replaced by up to four strips around the overlap, and strips
					// of zero size are dropped. Left and right strips span the full height and top
					// and bottom the full width, so strips may share corners. Example: region
					// (0,0,100,50) minus (40,10,20,20) gives left (0,0,40,50), top (0,0,100,10),
					// right (60,0,40,50) and bottom (0,30,100,20).
					outerLink.Regions.Remove(region);
					RectangleF leftStrip = new RectangleF(region.Left, region.Top, overlap.Left - region.Left, region.Height);
					if (!leftStrip.IsEmpty)
					{
						outerLink.Regions.Add(leftStrip);
					}
					RectangleF topStrip = new RectangleF(region.Left, region.Top, region.Width, overlap.Top - region.Top);
					if (!topStrip.IsEmpty)
					{
						outerLink.Regions.Add(topStrip);
					}
					RectangleF rightStrip = new RectangleF(overlap.Right, region.Top, region.Right - overlap.Right, region.Height);
					if (!rightStrip.IsEmpty)
					{
						outerLink.Regions.Add(rightStrip);
					}
					RectangleF bottomStrip = new RectangleF(region.Left, overlap.Bottom, region.Width, region.Bottom - overlap.Bottom);
					if (!bottomStrip.IsEmpty)
					{
						outerLink.Regions.Add(bottomStrip);
					}
					break;
				}
			}
		}
		hyperlinkInfo.Regions.Add(rectangle);
	}
	
	/// <summary>
	/// Parses an action string and attaches one entry per recognised user action to the element. It
	/// also collects every entry in actionsList, which is created when the first entry arrives.
	/// </summary>
	private static void BuildHyperlink(ActionElement element, string annotation, RenderContext r, ref List<ActionElement.ActionEntry> actionsList)
	{
		if (string.IsNullOrEmpty(annotation))
		{
			return;
		}
		InputActionCollection inputActionCollection;
		try
		{
			inputActionCollection = InputActionCollection.Parse(annotation);
		}
		catch
		{
			return;
		}
		if (inputActionCollection == null || inputActionCollection.Count <= 0)
		{
			return;
		}
		foreach (InputAction item in inputActionCollection)
		{
			// Actions without a handler are skipped, and so are user actions outside the mapped
			// set, through the default branch.
			if (item.ActionHandler == null)
			{
				continue;
			}
			ActionKind visualEvent;
			switch (item.UserAction)
			{
			case UserActionEnum.Click:
				visualEvent = ActionKind.Click;
				break;
			case UserActionEnum.Enter:
				visualEvent = ActionKind.Enter;
				break;
			case UserActionEnum.Leave:
				visualEvent = ActionKind.Leave;
				break;
			case UserActionEnum.MouseDown:
				visualEvent = ActionKind.MouseDown;
				break;
			case UserActionEnum.MouseUp:
				visualEvent = ActionKind.Click;
				break;
			case UserActionEnum.MouseEnter:
				visualEvent = ActionKind.MouseEnter;
				break;
			case UserActionEnum.MouseLeave:
				visualEvent = ActionKind.MouseLeave;
				break;
			default:
				continue;
			}
			// The 0-based CurrentPageNumber is shifted to the 1-based page numbering used
			// elsewhere in this class.
			ActionElement.ActionEntry actionInfo = item.ActionHandler.CreateActionInfo(r.CurrentPageNumber + 1, int.MaxValue);
			if (actionInfo != null)
			{
				if (actionsList == null)
				{
					actionsList = new List<ActionElement.ActionEntry>();
				}
				actionsList.Add(actionInfo);
				element.Actions[visualEvent].Add(actionInfo);
			}
		}
	}

    /// <summary>
    /// Builds a "#pageN" anchor for page and document-location targets. Any other target, including
    /// a page jump type not listed below, falls back to the link's trimmed PdfURL.
    /// </summary>
    private static string CreateURIFromHyperlink(C1Hyperlink c1Link, int currentPageNo, int pageCount, RenderContext r, C1PrintDocument doc)
    {
        int firstPage = 1;
        // A current page outside 1..pageCount is replaced by the context's 0-based
        // CurrentPageNumber plus one.
        if (currentPageNo < firstPage || currentPageNo > pageCount)
        {
            currentPageNo = r.CurrentPageNumber + 1;
        }
        if (c1Link.LinkTarget is C1LinkTargetPage)
        {
            C1LinkTargetPage c1LinkTargetPage = (C1LinkTargetPage)c1Link.LinkTarget;
            switch (c1LinkTargetPage.PageJumpType)
            {
                case PageJumpTypeEnum.First:
                    return "#page" + firstPage.ToString();
                case PageJumpTypeEnum.Last:
                    return "#page" + pageCount.ToString();
                // Relative jumps are clamped to the document. From page 3 in a 4-page document,
                // Next with PageNo 2 gives #page4, and Previous with PageNo 5 gives #page1.
                case PageJumpTypeEnum.Next:
                    return "#page" + Math.Min(currentPageNo + c1LinkTargetPage.PageNo, pageCount).ToString();
                case PageJumpTypeEnum.Previous:
                    return "#page" + Math.Max(currentPageNo - c1LinkTargetPage.PageNo, firstPage).ToString();
                case PageJumpTypeEnum.Absolute:
                    return "#page" + c1LinkTargetPage.PageNo.ToString();
            }
        }

        if (c1Link.LinkTarget is C1LinkTargetDocumentLocation)
        {
            var link = c1Link.LinkTarget as C1LinkTargetDocumentLocation;
            if (link != null)
            {
                var loc = link.DocumentLocation;
                int pageNumber = loc.PageIndex;
                // The target's 0-based PageIndex selects that page's own PageNo when a document is
                // given; without a document the index plus one is used, so index 4 gives #page5.
                currentPageNo = doc?.Pages[pageNumber].PageNo ?? pageNumber + 1;
                return "#page" + currentPageNo.ToString();
            }
        }

        return c1Link.PdfURL.Trim();
    }

	/// <summary>
	/// Drawing records call this, so their bounds only count toward a link while one is open.
	/// </summary>
	private static void AddToHyperlinkRects(RectangleF rectangle, Stack<PendingLink> hyperlinksStack)
	{
		if (hyperlinksStack != null && hyperlinksStack.Count > 0)
		{
			BuildHyperlinkRects(rectangle, hyperlinksStack);
		}
	}

	internal static void RenderEmfPlusRecord(RenderContext r, MetafileReader doc, EmfPlusRecordType recordType, int recordDataSize, BinaryReader br, bool showInputFields, float xDpi, float yDpi, C1MetafileInfo metafileInfo, C1PrintDocument preview, bool showHiddenContent, int pageCount, int currentPageNo, ref Stack<PendingLink> hyperlinksStack, ref List<ActionElement.ActionEntry> actionsList, ref C1PrintDocument.FontCreator fontCreator)
	{
        // br is positioned at the record's data, and each case reads only the fields it needs, in
        // the record's field order.
        switch (recordType)
		{
		case EmfPlusRecordType.EmfGdiComment:
		{
			// The first int of the comment data is skipped; the uint tag that follows chooses how
			// the payload is read.
			br.ReadInt32();
			switch (br.ReadUInt32())
			{
			case 2290614274u:
			{
				// The four raw coordinates are read only to see whether they are all zero. The
				// stream is then rewound so that ReadDeviceRect reads the same bytes as a device
				// rectangle.
				long position = br.BaseStream.Position;
				float left = br.ReadInt32();
				float top = br.ReadInt32();
				float right = br.ReadInt32();
				float bottom = br.ReadInt32();
				br.BaseStream.Position = position;
				RectangleF deviceRect = doc.ReadDeviceRect(br);
				// The URL text follows as a character count and UTF-16 data, two bytes per
				// character.
				int length = br.ReadInt32();
				byte[] bytes = br.ReadBytes(2 * length);
				string text = Encoding.Unicode.GetString(bytes);
				C1Hyperlink c1Hyperlink = null;
				// Text that fails to parse, or parses to null, leaves the stack unchanged.
				try
				{
					c1Hyperlink = C1Hyperlink.Parse(text);
				}
				catch
				{
					c1Hyperlink = null;
				}
				if (c1Hyperlink == null)
				{
					break;
				}
				if (hyperlinksStack == null)
				{
					hyperlinksStack = new Stack<PendingLink>();
				}
				PendingLink link = new PendingLink
				{
					Target = c1Hyperlink,
					HasRect = (left != 0f || top != 0f || right != 0f || bottom != 0f)
				};
				hyperlinksStack.Push(link);
				// An explicit rectangle is scaled per axis from the metafile's DPI to the output
				// DPI and becomes the link's first area; for example, X = 600 at DpiX 300 with
				// xDpi 96 becomes 192. A link without one gets its areas only from later drawing
				// records.
				if (link.HasRect)
				{
					deviceRect.X = deviceRect.X * xDpi / metafileInfo.DpiX;
					deviceRect.Y = deviceRect.Y * yDpi / metafileInfo.DpiY;
					deviceRect.Width = deviceRect.Width * xDpi / metafileInfo.DpiX;
					deviceRect.Height = deviceRect.Height * yDpi / metafileInfo.DpiY;
					BuildHyperlinkRects(deviceRect, hyperlinksStack);
					return;
				}
				break;
			}
			case 2290614275u:
			{
				// A closing tag with no open link is ignored.
				if (hyperlinksStack == null || hyperlinksStack.Count <= 0)
				{
					break;
				}
				PendingLink hyperlinkInfo = hyperlinksStack.Pop();
				string url = CreateURIFromHyperlink(hyperlinkInfo.Target, currentPageNo, pageCount, r, preview);
				// An empty URL discards the popped link. Otherwise each collected area becomes a
				// separate hyperlink with the same URL, and a link that gathered no areas adds
				// none.
				if (url == null || url.Length <= 0)
				{
					break;
				}
				foreach (RectangleF region in hyperlinkInfo.Regions)
				{
					r.AddHyperlink(url, region);
				}

				break;
			}
			case 2290614276u:
				break;
			case 2290614277u:
			{
				// Field records are read only when input fields are shown; otherwise the rest of
				// the data is left unread.
				if (!showInputFields)
				{
					break;
				}
				RectangleF rectangleF = doc.ReadDeviceRect(br);
				RectangleF unscaledRect = rectangleF;
				// One ratio, taken from the horizontal DPIs, scales all four values. unscaledRect
				// keeps the metafile coordinates, which the check box and radio labels and
				// doc.MetafileRect use.
				float scale = xDpi / metafileInfo.DpiX;
				rectangleF.X = rectangleF.X * scale;
				rectangleF.Y = rectangleF.Y * scale;
				rectangleF.Width = rectangleF.Width * scale;
				rectangleF.Height = rectangleF.Height * scale;
				// The fields come in this order: widget type, two skipped ints, a skipped color,
				// the text color, then font name, size and style. Next are a skipped int, the
				// border flag and the group index. Last come the value, name, display text, group
				// name and action strings, each stored as a UTF-16 character count plus data.
				PdfFieldType widgetType = (PdfFieldType)br.ReadInt32();
				br.ReadInt32();
				br.ReadInt32();
				Color.FromArgb(br.ReadInt32());
				Color color = Color.FromArgb(br.ReadInt32());
				string fontName = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				float fontSize = br.ReadSingle();
				FontStyle fontStyle = (FontStyle)br.ReadInt32();
				br.ReadInt32();
				int border = br.ReadInt32();
				int groupIndex = br.ReadInt32();
				string value = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				// Without showHiddenContent the field's value is blanked, so every widget below
				// shows an empty or unchecked state.
				if (!showHiddenContent)
				{
					value = string.Empty;
				}
				string name = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				string displayText = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				string groupName = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				string actions = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				// Each handled widget is rendered at the scaled rectangle, stores the unscaled one
				// in doc.MetafileRect and returns; any other widget type ends the record without
				// drawing anything.
				switch (widgetType)
				{
				case PdfFieldType.Button:
				{
					ActionElement c1UIButton = new ActionElement();
					BuildHyperlink(c1UIButton, actions, r, ref actionsList);
					// A non-zero border flag gives a beveled, solid, dark border; with zero, the
					// control keeps its own defaults.
					if (border != 0)
					{
						c1UIButton.State = FieldBorderStyle.Beveled;
						c1UIButton.BorderValue = FieldFillMode.Solid;
						c1UIButton.BorderColor = SystemColors.ControlDarkDark;
					}
					c1UIButton.Font = new System.Drawing.Font(fontName, fontSize, fontStyle);
					c1UIButton.Name = name;
					if (groupName != string.Empty)
					{
						c1UIButton.GroupName = groupName;
					}
					c1UIButton.RawValue = value;
					r.RenderUI(c1UIButton, rectangleF);
					doc.MetafileRect = unscaledRect;
					return;
				}
				case PdfFieldType.CheckBox:
				{
					CheckBoxField c1UICheckBox = new CheckBoxField();
					if (border != 0)
					{
						c1UICheckBox.State = FieldBorderStyle.Beveled;
						c1UICheckBox.BorderValue = FieldFillMode.Solid;
						c1UICheckBox.BorderColor = SystemColors.ControlDarkDark;
					}
					c1UICheckBox.Name = name;
					if (groupName != string.Empty)
					{
						c1UICheckBox.GroupName = groupName;
					}
					// The checked state compares the value to "true" ignoring case; any other
					// text, including an empty value, leaves the box unchecked.
					if (value.ToLower().Equals("true"))
					{
						c1UICheckBox.EffectiveValue = true;
						c1UICheckBox.RawValue = true;
					}
					else
					{
						c1UICheckBox.EffectiveValue = false;
						c1UICheckBox.RawValue = false;
					}
					// The box is a square the size of the font, centred vertically: a field at top
					// 100 with height 30 and font size 10 gets a box at top 110.
					float boxTop = rectangleF.Top + (rectangleF.Height - fontSize) / 2f;
					r.RenderUI(c1UICheckBox, new RectangleF(rectangleF.Left, boxTop, fontSize, fontSize));
					SolidBrush solidBrush = new SolidBrush(color);
					try
					{
						// The label is placed in unscaled metafile coordinates, so the box size
						// and font size are divided by scale, and it starts one unit right of the
						// box. Example: font size 10 at scale 0.32 gives a 31.25-unit box.
						float unscaledBoxSize = fontSize / scale;
						float labelLeft = unscaledRect.Left + unscaledBoxSize + 1f;
						float labelTop = unscaledRect.Top + (unscaledRect.Height - unscaledBoxSize) / 2f;
						r.RenderText(displayText, new System.Drawing.Font(fontName, fontSize / scale, fontStyle), solidBrush, new PointF(labelLeft, labelTop));
					}
					finally
					{
						if (solidBrush != null)
						{
							solidBrush.Dispose();
						}
					}
					doc.MetafileRect = unscaledRect;
					return;
				}
				case PdfFieldType.RadioButton:
				{
					RadioButtonField c1UIRadioButton = new RadioButtonField();
					c1UIRadioButton.Name = name;
					// Radio buttons are grouped by index as RadioGroupN, and only a non-negative
					// index assigns a group; the group name string is not used for them.
					if (groupIndex >= 0)
					{
						c1UIRadioButton.GroupName = string.Format("RadioGroup{0}", groupIndex);
					}
					if (value.ToLower().Equals("true"))
					{
						c1UIRadioButton.EffectiveValue = true;
						c1UIRadioButton.RawValue = true;
					}
					else
					{
						c1UIRadioButton.EffectiveValue = false;
						c1UIRadioButton.RawValue = false;
					}
					float boxTop = rectangleF.Top + (rectangleF.Height - fontSize) / 2f;
					r.RenderUI(c1UIRadioButton, new RectangleF(rectangleF.Left, boxTop, fontSize, fontSize));
					SolidBrush solidBrush = new SolidBrush(color);
					try
					{
						float unscaledBoxSize = fontSize / scale;
						float labelLeft = unscaledRect.Left + unscaledBoxSize + 1f;
						float labelTop = unscaledRect.Top + (unscaledRect.Height - unscaledBoxSize) / 2f;
						r.RenderText(displayText, new System.Drawing.Font(fontName, fontSize / scale, fontStyle), solidBrush, new PointF(labelLeft, labelTop));
					}
					finally
					{
						if (solidBrush != null)
						{
							solidBrush.Dispose();
						}
					}
					doc.MetafileRect = unscaledRect;
					return;
				}
				case PdfFieldType.TextBox:
				{
					TextFormField c1UITextField = new TextFormField();
					// Text boxes use an inset border, while buttons and check boxes use a beveled
					// one.
					if (border != 0)
					{
						c1UITextField.State = FieldBorderStyle.Inset;
						c1UITextField.BorderValue = FieldFillMode.Solid;
						c1UITextField.BorderColor = SystemColors.ControlDarkDark;
					}
					c1UITextField.Font = new System.Drawing.Font(fontName, fontSize, fontStyle);
					c1UITextField.Name = name;
					if (groupName != string.Empty)
					{
						c1UITextField.GroupName = groupName;
					}
					c1UITextField.Text = value;
					c1UITextField.RawText = value;
					r.RenderUI(c1UITextField, rectangleF);
					doc.MetafileRect = unscaledRect;
					return;
				}
				case PdfFieldType.ListBox:
				{
					ListBoxField c1UIListBox = new ListBoxField();
					if (border != 0)
					{
						c1UIListBox.State = FieldBorderStyle.Inset;
						c1UIListBox.BorderValue = FieldFillMode.Solid;
						c1UIListBox.BorderColor = SystemColors.ControlDarkDark;
					}
					c1UIListBox.Font = new System.Drawing.Font(fontName, fontSize, fontStyle);
					c1UIListBox.EffectiveValue = string.Empty;
					List<string> list = new List<string>();
					foreach (string item in displayText.Split('\u0001'))
					{
						if (item != string.Empty)
						{
							int itemNumber = 1 + list.Count;
							if (item.Equals(value))
							{
								c1UIListBox.EffectiveValue = itemNumber;
								c1UIListBox.RawValue = itemNumber;
							}
							list.Add(item);
						}
					}
					// A non-empty value with no item list becomes the only item and is selected.
					if (value != string.Empty && list.Count == 0)
					{
						list.Add(value);
						c1UIListBox.EffectiveValue = 1;
						c1UIListBox.RawValue = 1;
					}
					c1UIListBox.Items.AddRange(list);
					c1UIListBox.Name = name;
					if (groupName != string.Empty)
					{
						c1UIListBox.GroupName = groupName;
					}
					c1UIListBox.RawText = value;
					r.RenderUI(c1UIListBox, rectangleF);
					doc.MetafileRect = unscaledRect;
					return;
				}
				}
				break;
			}
			default:
				break;
			}
			break;
		}
		case EmfPlusRecordType.EmfStretchDIBits:
		{
			// The bounds rectangle is read only to advance the stream. The record then gives the
			// destination point, a skipped source point, a source size and six ints, and finally
			// the destination size; only the destination point and destination size are used.
			RectangleF rectangleF = doc.ReadDeviceRect(br);
			PointF point = doc.ReadPoint(br);
			doc.ReadPoint(br);
			doc.ReadSize(br);
			br.ReadInt32();
			br.ReadInt32();
			br.ReadInt32();
			br.ReadInt32();
			br.ReadInt32();
			br.ReadInt32();
			SizeF size = doc.ReadSize(br);
			rectangleF = new RectangleF(point, size);
			// The rectangle is mapped through doc.MapDeviceRect into the coordinates used for link
			// areas before it is credited to the open link.
			rectangleF = doc.MapDeviceRect(rectangleF);
			AddToHyperlinkRects(rectangleF, hyperlinksStack);
			break;
		}
		case EmfPlusRecordType.EmfBitBlt:
		case EmfPlusRecordType.EmfStretchBlt:
		{
			// BitBlt and StretchBlt both begin with bounds, destination point and destination
			// size, so they share the same reading.
			RectangleF rectangleF = doc.ReadDeviceRect(br);
			PointF point = doc.ReadPoint(br);
			SizeF size = doc.ReadSize(br);
			rectangleF = new RectangleF(point, size);
			rectangleF = doc.MapDeviceRect(rectangleF);
			AddToHyperlinkRects(rectangleF, hyperlinksStack);
			break;
		}
		case EmfPlusRecordType.EmfExtCreateFontIndirect:
		{
			// Skips the object index, then reads a LOGFONT field by field in its binary order.
			br.ReadInt32();
			Win32.LOGFONT logFont = new Win32.LOGFONT();
			logFont.lfHeight = br.ReadInt32();
			logFont.lfWidth = br.ReadInt32();
			logFont.lfEscapement = br.ReadInt32();
			logFont.lfOrientation = br.ReadInt32();
			logFont.lfWeight = br.ReadInt32();
			logFont.lfItalic = br.ReadByte();
			logFont.lfUnderline = br.ReadByte();
			logFont.lfStrikeOut = br.ReadByte();
			logFont.lfCharSet = br.ReadByte();
			logFont.lfOutPrecision = br.ReadByte();
			logFont.lfClipPrecision = br.ReadByte();
			logFont.lfQuality = br.ReadByte();
			logFont.lfPitchAndFamily = br.ReadByte();
			// The face name is 64 bytes, or 32 UTF-16 characters. It is cut at the first NUL when
			// at least one character comes before it; a name that starts with NUL keeps the
			// TrimEnd result.
			byte[] faceNameBytes = br.ReadBytes(64);
			logFont.lfFaceName = Encoding.Unicode.GetString(faceNameBytes, 0, faceNameBytes.Length);
			string faceName = logFont.lfFaceName.TrimEnd('\0', ' ');
			int nulIndex = logFont.lfFaceName.IndexOf('\0');
			if (nulIndex > 0)
			{
				faceName = logFont.lfFaceName.Substring(0, nulIndex);
			}
			// The stock "System" face registers no font.
			if (faceName == "System")
			{
				break;
			}
			// The font creator is taken from the preview document on first use and kept through
			// the ref parameter for later records; if neither exists, no font is registered.
			if (fontCreator == null && preview != null)
			{
				fontCreator = preview.GetFontCreator();
			}
			if (fontCreator == null)
			{
				break;
			}
			float fontSize;
			try
			{
				// GDI+ resolves the LOGFONT under the reader's HDC transform. When it yields the
				// same face name, the record ends with no font registered; otherwise the size of
				// the GDI+ font, converted by doc.ConvertSize, is used.
				System.Drawing.Font font = System.Drawing.Font.FromLogFont(logFont, doc.HdcXform);
				try
				{
					if (font.Name == faceName)
					{
						return;
					}
					fontSize = doc.ConvertSize(font.Size);
				}
				finally
				{
					if (font != null)
					{
						font.Dispose();
					}
				}
			}
			catch
			{
				// If GDI+ cannot build the font, the absolute LOGFONT height is converted instead,
				// because a negative height only marks a character-height request.
				fontSize = doc.ConvertSize(Math.Abs(logFont.lfHeight));
			}
			// Weights of 500 and above count as bold.
			bool bold = logFont.lfWeight >= 500;
			bool italic = logFont.lfItalic != 0;
			bool underline = logFont.lfUnderline != 0;
			bool strikeout = logFont.lfStrikeOut != 0;
			System.Drawing.Font cachedFont = fontCreator.CreateFont(faceName, fontSize, bold, italic, underline, strikeout);
			doc.SetKnownFont(cachedFont);
			break;
		}
		case EmfPlusRecordType.EmfEllipse:
		case EmfPlusRecordType.EmfRectangle:
		case EmfPlusRecordType.EmfRoundRect:
		case EmfPlusRecordType.EmfExtTextOutA:
		case EmfPlusRecordType.EmfExtTextOutW:
		{
			// Ellipse, rectangle, round-rectangle and text-out records all begin with a bounds
			// rectangle, which is mapped and credited to the innermost open link.
			RectangleF rectangleF = doc.ReadDeviceRect(br);
			rectangleF = doc.MapDeviceRect(rectangleF);
			AddToHyperlinkRects(rectangleF, hyperlinksStack);
			break;
		}
		}
	}
}
