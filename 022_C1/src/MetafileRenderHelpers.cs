using C1.C1Preview;
using C1.Util.Win;
using C1.WPF.Pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

/// <summary>
/// Helpers for replaying enhanced metafile records: they track clickable link areas, register fonts
/// and rebuild form fields on the render context.
/// </summary>
internal static class MetafileRenderHelpers
{
	/// <summary>
	/// A link opened by a begin comment and not yet closed; Regions collects the page areas that
	/// should be clickable for Target.
	/// </summary>
	internal class PendingLink
	{
		/// <summary>
		/// True when the begin comment carried a non-zero rectangle, so the link area comes from
		/// that rectangle rather than from the drawing records that follow.
		/// </summary>
		internal bool HasRect;

		internal C1Hyperlink Target;

		internal List<RectangleF> Regions;

		internal PendingLink()
		{
			Regions = new List<RectangleF>();
		}
	}
	
	/// <summary>
	/// Adds the rectangle to the innermost open link and cuts it out of every outer link, so that
	/// overlapping links never share a clickable area.
	/// </summary>
	private static void BuildHyperlinkRects(RectangleF rectangle, Stack<PendingLink> hyperlinksStack)
	{
		if (hyperlinksStack == null || hyperlinksStack.Count <= 0)
		{
			return;
		}
		PendingLink hyperlinkInfo = hyperlinksStack.Peek();
		// A rectangle already inside one of the innermost link's regions adds nothing, so the
		// outer links are left unchanged.
		bool flag = false;
		foreach (RectangleF item in hyperlinkInfo.Regions)
		{
			if (item.Contains(rectangle))
			{
				flag = true;
				break;
			}
		}
		if (flag)
		{
			return;
		}
		// Iterates over a snapshot because the regions of outer links are replaced while looping.
		foreach (PendingLink item2 in hyperlinksStack.ToArray())
		{
			if (item2 == hyperlinkInfo)
			{
				continue;
			}
			foreach (RectangleF region in item2.Regions)
			{
				// Only the first region that intersects is split; the break further down stops the
				// scan of that link's regions, which also keeps the list from being changed while
				// it is enumerated.
				RectangleF rectangleF = RectangleF.Intersect(region, rectangle);
				if (!rectangleF.IsEmpty)
				{
					item2.Regions.Remove(region);
					// The four strips left, above, right and below the overlap replace the hit
					// region and may overlap each other. Example: region (0,0,100,50) cut by
					// (40,10,20,20) gives (0,0,40,50), (0,0,100,10), (60,0,40,50) and
					// (0,30,100,20).
					RectangleF rectangleF2 = new RectangleF(region.Left, region.Top, rectangleF.Left - region.Left, region.Height);
					if (!rectangleF2.IsEmpty)
					{
						item2.Regions.Add(rectangleF2);
					}
					RectangleF rectangleF3 = new RectangleF(region.Left, region.Top, region.Width, rectangleF.Top - region.Top);
					if (!rectangleF3.IsEmpty)
					{
						item2.Regions.Add(rectangleF3);
					}
					RectangleF rectangleF4 = new RectangleF(rectangleF.Right, region.Top, region.Right - rectangleF.Right, region.Height);
					if (!rectangleF4.IsEmpty)
					{
						item2.Regions.Add(rectangleF4);
					}
					RectangleF rectangleF5 = new RectangleF(region.Left, rectangleF.Bottom, region.Width, region.Bottom - rectangleF.Bottom);
					if (!rectangleF5.IsEmpty)
					{
						item2.Regions.Add(rectangleF5);
					}
					break;
				}
			}
		}
		hyperlinkInfo.Regions.Add(rectangle);
	}
	
	/// <summary>
	/// Turns a serialized action list into action entries on the element and also collects them
	/// into actionsList, which is created on first use. Empty or unparsable text adds nothing.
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
				// MouseUp is recorded as a click.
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
			// Page numbers passed on are one-based.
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
    /// Builds the link string: a "#pageN" anchor for page and document-location targets, otherwise
    /// the trimmed PdfURL. Page jumps are clamped to 1..pageCount. Example: page 5 of 6 with Next
    /// by 3 gives "#page6".
    /// </summary>
    private static string CreateURIFromHyperlink(C1Hyperlink c1Link, int currentPageNo, int pageCount, RenderContext r, C1PrintDocument doc)
    {
        int num = 1;
        int num2 = pageCount;
        if (currentPageNo < num || currentPageNo > num2)
        {
            // A current page number outside 1..pageCount falls back to the render context's page.
            currentPageNo = r.CurrentPageNumber + 1;
        }
        if (c1Link.LinkTarget is C1LinkTargetPage)
        {
            C1LinkTargetPage c1LinkTargetPage = (C1LinkTargetPage)c1Link.LinkTarget;
            switch (c1LinkTargetPage.PageJumpType)
            {
                case PageJumpTypeEnum.First:
                    return "#page" + num.ToString();
                case PageJumpTypeEnum.Last:
                    return "#page" + num2.ToString();
                case PageJumpTypeEnum.Next:
                    return "#page" + Math.Min(currentPageNo + c1LinkTargetPage.PageNo, num2).ToString();
                case PageJumpTypeEnum.Previous:
                    return "#page" + Math.Max(currentPageNo - c1LinkTargetPage.PageNo, num).ToString();
                case PageJumpTypeEnum.Absolute:
                    // Absolute page numbers are used as given, with no clamping.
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
                // Without a document the zero-based page index is turned into a one-based number.
                currentPageNo = doc?.Pages[pageNumber].PageNo ?? pageNumber + 1;
                return "#page" + currentPageNo.ToString();
            }
        }

        return c1Link.PdfURL.Trim();
    }

	/// <summary>
	/// Helper so that drawing records add area only while a link is open.
	/// </summary>
	private static void AddToHyperlinkRects(RectangleF rectangle, Stack<PendingLink> hyperlinksStack)
	{
		if (hyperlinksStack != null && hyperlinksStack.Count > 0)
		{
			BuildHyperlinkRects(rectangle, hyperlinksStack);
		}
	}

	/// <summary>
	/// Handles one metafile record. The reads for each record must follow the record layout in
	/// order, because every field that is skipped still has to be read to advance the stream.
	/// </summary>
	internal static void RenderEmfPlusRecord(RenderContext r, MetafileReader doc, EmfPlusRecordType recordType, int recordDataSize, BinaryReader br, bool showInputFields, float xDpi, float yDpi, C1MetafileInfo metafileInfo, C1PrintDocument preview, bool showHiddenContent, int pageCount, int currentPageNo, ref Stack<PendingLink> hyperlinksStack, ref List<ActionElement.ActionEntry> actionsList, ref C1PrintDocument.FontCreator fontCreator)
	{
        switch (recordType)
		{
		case EmfPlusRecordType.EmfGdiComment:
		{
			br.ReadInt32();
			// A tag follows a leading int. The handled tags begin a link, end a link, or describe
			// an input field.
			switch (br.ReadUInt32())
			{
			case 2290614274u:
			{
				// The bounds are peeked and then re-read as a device rectangle; all-zero bounds
				// mean the link has no rectangle of its own.
				long position3 = br.BaseStream.Position;
				float left3 = br.ReadInt32();
				float top5 = br.ReadInt32();
				float right3 = br.ReadInt32();
				float bottom3 = br.ReadInt32();
				br.BaseStream.Position = position3;
				RectangleF deviceRect = doc.ReadDeviceRect(br);
				int num = br.ReadInt32();
				byte[] bytes = br.ReadBytes(2 * num);
				string text = Encoding.Unicode.GetString(bytes);
				C1Hyperlink c1Hyperlink = null;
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
				PendingLink item3 = new PendingLink
				{
					Target = c1Hyperlink,
					HasRect = (left3 != 0f || top5 != 0f || right3 != 0f || bottom3 != 0f)
				};
				hyperlinksStack.Push(item3);
				if (item3.HasRect)
				{
					// Device coordinates are scaled from the metafile DPI to the output DPI.
					deviceRect.X = deviceRect.X * xDpi / metafileInfo.DpiX;
					deviceRect.Y = deviceRect.Y * yDpi / metafileInfo.DpiY;
					deviceRect.Width = deviceRect.Width * xDpi / metafileInfo.DpiX;
					deviceRect.Height = deviceRect.Height * yDpi / metafileInfo.DpiY;
					BuildHyperlinkRects(deviceRect, hyperlinksStack);
					// Returns early when the rectangle was taken from the comment.
					return;
				}
				break;
			}
			case 2290614275u:
			{
				if (hyperlinksStack == null || hyperlinksStack.Count <= 0)
				{
					break;
				}
				// Ending a link pops it and adds a hyperlink for each region it kept. Links with
				// an empty string add nothing.
				PendingLink hyperlinkInfo = hyperlinksStack.Pop();
				string text3 = CreateURIFromHyperlink(hyperlinkInfo.Target, currentPageNo, pageCount, r, preview);
				if (text3 == null || text3.Length <= 0)
				{
					break;
				}
				foreach (RectangleF region in hyperlinkInfo.Regions)
				{
					r.AddHyperlink(text3, region);
				}

				break;
			}
			case 2290614276u:
				break;
			case 2290614277u:
			{
				if (!showInputFields)
				{
					break;
				}
				RectangleF rectangleF = doc.ReadDeviceRect(br);
				// The unscaled rectangle is kept to be restored into MetafileRect and to position
				// the label text.
				RectangleF res4 = rectangleF;
				// Only the horizontal DPI ratio is applied here, to both axes.
				float num5 = xDpi / metafileInfo.DpiX;
				rectangleF.X = rectangleF.X * num5;
				rectangleF.Y = rectangleF.Y * num5;
				rectangleF.Width = rectangleF.Width * num5;
				rectangleF.Height = rectangleF.Height * num5;
				PdfFieldType widgetType = (PdfFieldType)br.ReadInt32();
				br.ReadInt32();
				br.ReadInt32();
				Color.FromArgb(br.ReadInt32());
				Color color = Color.FromArgb(br.ReadInt32());
				string @string = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				float single = br.ReadSingle();
				FontStyle fontStyle = (FontStyle)br.ReadInt32();
				br.ReadInt32();
				int num6 = br.ReadInt32();
				int num7 = br.ReadInt32();
				string string2 = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				// With hidden content off, the stored value is dropped, so fields start empty or
				// unchecked.
				if (!showHiddenContent)
				{
					string2 = string.Empty;
				}
				string string3 = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				string string4 = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				string string5 = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				string string6 = Encoding.Unicode.GetString(br.ReadBytes(2 * br.ReadInt32()));
				switch (widgetType)
				{
				case PdfFieldType.Button:
				{
					ActionElement c1UIButton = new ActionElement();
					BuildHyperlink(c1UIButton, string6, r, ref actionsList);
					// A non-zero flag selects a beveled or inset solid border.
					if (num6 != 0)
					{
						c1UIButton.State = FieldBorderStyle.Beveled;
						c1UIButton.BorderValue = FieldFillMode.Solid;
						c1UIButton.BorderColor = SystemColors.ControlDarkDark;
					}
					c1UIButton.Font = new System.Drawing.Font(@string, single, fontStyle);
					c1UIButton.Name = string3;
					if (string5 != string.Empty)
					{
						c1UIButton.GroupName = string5;
					}
					c1UIButton.RawValue = string2;
					r.RenderUI(c1UIButton, rectangleF);
					doc.MetafileRect = res4;
					return;
				}
				case PdfFieldType.CheckBox:
				{
					CheckBoxField c1UICheckBox = new CheckBoxField();
					if (num6 != 0)
					{
						c1UICheckBox.State = FieldBorderStyle.Beveled;
						c1UICheckBox.BorderValue = FieldFillMode.Solid;
						c1UICheckBox.BorderColor = SystemColors.ControlDarkDark;
					}
					c1UICheckBox.Name = string3;
					if (string5 != string.Empty)
					{
						c1UICheckBox.GroupName = string5;
					}
					if (string2.ToLower().Equals("true"))
					{
						c1UICheckBox.EffectiveValue = true;
						c1UICheckBox.RawValue = true;
					}
					else
					{
						c1UICheckBox.EffectiveValue = false;
						c1UICheckBox.RawValue = false;
					}
					float num20 = single;
					// The box is a square with the font size as its side, centred vertically; the
					// label is drawn after it in unscaled coordinates, 1 unit to the right.
					float num21 = rectangleF.Top + (rectangleF.Height - num20) / 2f;
					r.RenderUI(c1UICheckBox, new RectangleF(rectangleF.Left, num21, num20, num20));
					SolidBrush solidBrush = new SolidBrush(color);
					try
					{
						float num22 = num20 / num5;
						float left10 = res4.Left + num22 + 1f;
						float top13 = res4.Top + (res4.Height - num22) / 2f;
						r.RenderText(string4, new System.Drawing.Font(@string, single / num5, fontStyle), solidBrush, new PointF(left10, top13));
					}
					finally
					{
						if (solidBrush != null)
						{
							solidBrush.Dispose();
						}
					}
					doc.MetafileRect = res4;
					return;
				}
				case PdfFieldType.RadioButton:
				{
					RadioButtonField c1UIRadioButton = new RadioButtonField();
					c1UIRadioButton.Name = string3;
					if (num7 >= 0)
					{
						// The group index makes the group name, so buttons that share an index
						// form one group.
						c1UIRadioButton.GroupName = string.Format("RadioGroup{0}", num7);
					}
					if (string2.ToLower().Equals("true"))
					{
						c1UIRadioButton.EffectiveValue = true;
						c1UIRadioButton.RawValue = true;
					}
					else
					{
						c1UIRadioButton.EffectiveValue = false;
						c1UIRadioButton.RawValue = false;
					}
					float num14 = single;
					float num15 = rectangleF.Top + (rectangleF.Height - num14) / 2f;
					r.RenderUI(c1UIRadioButton, new RectangleF(rectangleF.Left, num15, num14, num14));
					SolidBrush solidBrush2 = new SolidBrush(color);
					try
					{
						float num16 = num14 / num5;
						float left6 = res4.Left + num16 + 1f;
						float top7 = res4.Top + (res4.Height - num16) / 2f;
						r.RenderText(string4, new System.Drawing.Font(@string, single / num5, fontStyle), solidBrush2, new PointF(left6, top7));
					}
					finally
					{
						if (solidBrush2 != null)
						{
							solidBrush2.Dispose();
						}
					}
					doc.MetafileRect = res4;
					return;
				}
				case PdfFieldType.TextBox:
				{
					TextFormField c1UITextField = new TextFormField();
					if (num6 != 0)
					{
						c1UITextField.State = FieldBorderStyle.Inset;
						c1UITextField.BorderValue = FieldFillMode.Solid;
						c1UITextField.BorderColor = SystemColors.ControlDarkDark;
					}
					c1UITextField.Font = new System.Drawing.Font(@string, single, fontStyle);
					c1UITextField.Name = string3;
					if (string5 != string.Empty)
					{
						c1UITextField.GroupName = string5;
					}
					c1UITextField.Text = string2;
					c1UITextField.RawText = string2;
					r.RenderUI(c1UITextField, rectangleF);
					doc.MetafileRect = res4;
					return;
				}
				case PdfFieldType.ListBox:
				{
					ListBoxField c1UIListBox = new ListBoxField();
					if (num6 != 0)
					{
						c1UIListBox.State = FieldBorderStyle.Inset;
						c1UIListBox.BorderValue = FieldFillMode.Solid;
						c1UIListBox.BorderColor = SystemColors.ControlDarkDark;
					}
					c1UIListBox.Font = new System.Drawing.Font(@string, single, fontStyle);
					c1UIListBox.EffectiveValue = string.Empty;
					List<string> list = new List<string>();
					string[] array = string4.Split('\u0001');
					foreach (string text2 in array)
					{
						if (text2 != string.Empty)
						{
							int num17 = 1 + list.Count;
							if (text2.Equals(string2))
							{
								c1UIListBox.EffectiveValue = num17;
								c1UIListBox.RawValue = num17;
							}
							list.Add(text2);
						}
					}
					// A value with no items becomes a single item that is selected.
					if (string2 != string.Empty && list.Count == 0)
					{
						list.Add(string2);
						c1UIListBox.EffectiveValue = 1;
						c1UIListBox.RawValue = 1;
					}
					c1UIListBox.Items.AddRange(list);
					c1UIListBox.Name = string3;
					if (string5 != string.Empty)
					{
						c1UIListBox.GroupName = string5;
					}
					c1UIListBox.RawText = string2;
					r.RenderUI(c1UIListBox, rectangleF);
					doc.MetafileRect = res4;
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
			// The destination origin and the final size make the image area.
			rectangleF = new RectangleF(point, size);
			rectangleF = doc.MapDeviceRect(rectangleF);
			AddToHyperlinkRects(rectangleF, hyperlinksStack);
			break;
		}
		case EmfPlusRecordType.EmfBitBlt:
		case EmfPlusRecordType.EmfStretchBlt:
		{
			RectangleF rectangleF = doc.ReadDeviceRect(br);
			PointF point2 = doc.ReadPoint(br);
			SizeF size2 = doc.ReadSize(br);
			rectangleF = new RectangleF(point2, size2);
			rectangleF = doc.MapDeviceRect(rectangleF);
			AddToHyperlinkRects(rectangleF, hyperlinksStack);
			break;
		}
		case EmfPlusRecordType.EmfExtCreateFontIndirect:
		{
			br.ReadInt32();
			Win32.LOGFONT lOGFONT = new Win32.LOGFONT();
			lOGFONT.lfHeight = br.ReadInt32();
			lOGFONT.lfWidth = br.ReadInt32();
			lOGFONT.lfEscapement = br.ReadInt32();
			lOGFONT.lfOrientation = br.ReadInt32();
			lOGFONT.lfWeight = br.ReadInt32();
			lOGFONT.lfItalic = br.ReadByte();
			lOGFONT.lfUnderline = br.ReadByte();
			lOGFONT.lfStrikeOut = br.ReadByte();
			lOGFONT.lfCharSet = br.ReadByte();
			lOGFONT.lfOutPrecision = br.ReadByte();
			lOGFONT.lfClipPrecision = br.ReadByte();
			lOGFONT.lfQuality = br.ReadByte();
			lOGFONT.lfPitchAndFamily = br.ReadByte();
			byte[] bytes2 = br.ReadBytes(64);
			lOGFONT.lfFaceName = Encoding.Unicode.GetString(bytes2, 0, bytes2.Length);
			// The face name is cut at the first NUL. A face name that starts with NUL keeps the
			// trimmed whole string.
			string text4 = lOGFONT.lfFaceName.TrimEnd('\0', ' ');
			int num4 = lOGFONT.lfFaceName.IndexOf('\0');
			if (num4 > 0)
			{
				text4 = lOGFONT.lfFaceName.Substring(0, num4);
			}
			// The stock "System" font is not registered.
			if (text4 == "System")
			{
				break;
			}
			if (fontCreator == null && preview != null)
			{
				fontCreator = preview.GetFontCreator();
			}
			if (fontCreator == null)
			{
				break;
			}
			float num8;
			try
			{
				System.Drawing.Font font = System.Drawing.Font.FromLogFont(lOGFONT, doc.HdcXform);
				try
				{
					// Returns without registering when GDI+ resolves the face to the same name.
					if (font.Name == text4)
					{
						return;
					}
					num8 = doc.ConvertSize(font.Size);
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
				// Fallback when GDI+ cannot build the font: the absolute LOGFONT height is used.
				num8 = doc.ConvertSize(Math.Abs(lOGFONT.lfHeight));
			}
			// A weight of 500 or more is treated as bold.
			bool bold = lOGFONT.lfWeight >= 500;
			bool italic = lOGFONT.lfItalic != 0;
			bool underline = lOGFONT.lfUnderline != 0;
			bool strikeout = lOGFONT.lfStrikeOut != 0;
			System.Drawing.Font cachedFont = fontCreator.CreateFont(text4, num8, bold, italic, underline, strikeout);
			doc.SetKnownFont(cachedFont);
			break;
		}
		case EmfPlusRecordType.EmfEllipse:
		case EmfPlusRecordType.EmfRectangle:
		case EmfPlusRecordType.EmfRoundRect:
		case EmfPlusRecordType.EmfExtTextOutA:
		case EmfPlusRecordType.EmfExtTextOutW:
		{
			RectangleF rectangleF = doc.ReadDeviceRect(br);
			rectangleF = doc.MapDeviceRect(rectangleF);
			AddToHyperlinkRects(rectangleF, hyperlinksStack);
			break;
		}
		}
	}
}
