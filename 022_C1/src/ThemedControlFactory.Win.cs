using System;
using System.Drawing;

using C1.C1Preview;
using C1.Util.Win;

/// <summary>
/// 시스템 테마(visual style)를 사용하여 셀 컨트롤을 그리는 <see cref="CellRendererBase"/> 구현.
/// </summary>
class FlatCellRendererBase : CellRendererBase, IDisposable
{
	/// <summary>Win32 DrawText의 DT_VCENTER 옵션</summary>
	private const uint DT_VCENTER = 0x4;
	/// <summary>Win32 DrawText의 DT_WORDBREAK 옵션</summary>
	private const uint DT_WORDBREAK = 0x10;
	/// <summary>Win32 SetBkMode의 TRANSPARENT 모드</summary>
	private const int TRANSPARENT = 1;
	/// <summary>Win32 클리핑 영역 결합 모드 RGN_DIFF</summary>
	private const int RGN_DIFF = 4;

	/// <summary>
	/// Swapped for a new instance when the visual style changes and set to null by Dispose.
	/// </summary>
	private VisualStyleDrawer w_visualStyle;

	#region ctor/dtor
	/// <summary>
	/// 인스턴스를 생성합니다.
	/// </summary>
	public FlatCellRendererBase()
		: base()
	{
		// SystemEvents is static, so it holds a reference to this instance until Dispose removes
		// the handler.
		w_visualStyle = new VisualStyleDrawer();
		Microsoft.Win32.SystemEvents.UserPreferenceChanged
			+= new Microsoft.Win32.UserPreferenceChangedEventHandler(this.SystemEvents_UserPreferenceChanged);
	}

	/// <summary>
	/// 인스턴스를 소멸합니다.
	/// </summary>
	~FlatCellRendererBase()
	{
		this.Dispose();
	}
	#endregion

	#region private 메서드
	/// <summary>
	/// 시스템 테마 정보를 다시 로드합니다.
	/// </summary>
	private void ReloadSystemTheme()
	{
		// The dispose and swap happen under CellStyleHelper.s_lock. Other users of w_visualStyle
		// must take the same lock, or they may see the old, disposed instance during the swap.
		lock (CellStyleHelper.s_lock)
		{
			((IDisposable)w_visualStyle).Dispose();
			w_visualStyle = new VisualStyleDrawer();
		}
	}
	#endregion

	#region event listener
	/// <summary>
	/// 시스템 설정 값이 변경될 때 <see cref="Microsoft.Win32.SystemEvents.UserPreferenceChanged"/> 이벤트에 대해
	/// 호출됩니다.
	/// </summary>
	/// <param name="sender">이벤트를 전달한 객체</param>
	/// <param name="e">설정 카테고리이 포함된 이벤트 데이터</param>
	private void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
	{
		// 테마가 바뀌면 테마 정보를 다시 로드합니다.
		if (e.Category == Microsoft.Win32.UserPreferenceCategory.VisualStyle)
		{
			this.ReloadSystemTheme();
		}
	}
	#endregion

	#region State conversion
	/// <summary>
	/// 주어진 셀 상태에 상응하는 텍스트 상자 테마 상태 값을 반환합니다.
	/// </summary>
	/// <param name="state"><see cref="CellState"/> 열거가 포함된 상태 값</param>
	/// <returns>지정된 <see cref="CellState"/> 열거에 상응하는 테마 상태 값</returns>
	private static TextBoxState ToTEXTBOX(CellState state)
	{
		// Order sets priority: Focused beats Hot, Disabled and ReadOnly. A focused read-only cell
		// is drawn Focused.
		if ((state & CellState.Focused) != 0)
			return TextBoxState.Focused;
		if ((state & CellState.Hot) != 0)
			return TextBoxState.Hot;
		if ((state & CellState.Disabled) != 0)
			return TextBoxState.Disabled;
		if ((state & CellState.ReadOnly) != 0)
			return TextBoxState.ReadOnly;
		return TextBoxState.Normal;
	}

	/// <summary>
	/// 주어진 셀 상태에 상응하는 콤보 상자 테마 상태 값을 반환합니다.
	/// </summary>
	/// <param name="state"><see cref="CellState"/> 열거가 포함된 상태 값</param>
	/// <returns>지정된 <see cref="CellState"/> 열거에 상응하는 테마 상태 값</returns>
	private static ComboBoxState ToCOMBOBOX(CellState state)
	{
		// Hot is tested before Pressed, so Hot|Pressed maps to Hot.
		if ((state & CellState.Hot) != 0)
			return ComboBoxState.Hot;
		if ((state & CellState.Pressed) != 0)
			return ComboBoxState.Pressed;
		if ((state & CellState.Disabled) != 0)
			return ComboBoxState.Disabled;
		return ComboBoxState.Normal;
	}

	/// <summary>
	/// 주어진 셀 상태에 상응하는 푸시 버튼 테마 상태 값을 반환합니다.
	/// </summary>
	/// <param name="state"><see cref="CellState"/> 열거가 포함된 상태 값</param>
	/// <returns>지정된 <see cref="CellState"/> 열거에 상응하는 상태 값</returns>
	private static PushButtonState ToPUSHBUTTON(CellState state)
	{
		// Default has the lowest priority. Hot, Pressed or Disabled override it.
		if ((state & CellState.Hot) != 0)
			return PushButtonState.Hot;
		if ((state & CellState.Pressed) != 0)
			return PushButtonState.Pressed;
		if ((state & CellState.Disabled) != 0)
			return PushButtonState.Disabled;
		if ((state & CellState.Default) != 0)
			return PushButtonState.Default;
		return PushButtonState.Normal;
	}

	/// <summary>
	/// 주어진 셀 상태의 체크 여부에 따라 세 가지 체크 상자 상태 값 중 하나를 반환합니다.
	/// </summary>
	/// <param name="state"><see cref="CellState"/> 열거가 포함된 상태 값</param>
	/// <param name="checkedState">체크된 경우 반환하는 상태 값</param>
	/// <param name="mixedState">불확정 상태인 경우 반환하는 상태 값</param>
	/// <param name="uncheckedState">체크되지 않은 경우 반환하는 상태 값</param>
	/// <returns>주어진 옵션에 상응하는 상태 값</returns>
	private static CheckBoxState SelectCheckBoxState(CellState state, CheckBoxState checkedState, CheckBoxState mixedState, CheckBoxState uncheckedState)
	{
		// Checked wins over Indeterminate when both flags are set.
		if ((state & CellState.Checked) != 0)
			return checkedState;
		if ((state & CellState.Indeterminate) != 0)
			return mixedState;
		return uncheckedState;
	}

	/// <summary>
	/// 주어진 셀 상태에 상응하는 체크 상자 테마 상태 값을 반환합니다.
	/// </summary>
	/// <param name="state"><see cref="CellState"/> 열거가 포함된 상태 값</param>
	/// <returns>지정된 <see cref="CellState"/> 열거에 상응하는 상태 값</returns>
	private static CheckBoxState ToCHECKBOX(CellState state)
	{
		// The interaction flag picks the row (Hot, then Pressed, then Disabled, else Normal).
		// SelectCheckBoxState then picks checked, mixed or unchecked within it.
		if ((state & CellState.Hot) != 0)
			return SelectCheckBoxState(state,
				CheckBoxState.CheckedHot, CheckBoxState.MixedHot, CheckBoxState.UncheckedHot);
		if ((state & CellState.Pressed) != 0)
			return SelectCheckBoxState(state,
				CheckBoxState.CheckedPressed, CheckBoxState.MixedPressed, CheckBoxState.UncheckedPressed);
		if ((state & CellState.Disabled) != 0)
			return SelectCheckBoxState(state,
				CheckBoxState.CheckedDisabled, CheckBoxState.MixedDisabled, CheckBoxState.UncheckedDisabled);
		return SelectCheckBoxState(state,
			CheckBoxState.CheckedNormal, CheckBoxState.MixedNormal, CheckBoxState.UncheckedNormal);
	}

	/// <summary>
	/// 주어진 셀 상태의 체크 여부에 따라 두 가지 라디오 버튼 상태 값 중 하나를 반환합니다.
	/// </summary>
	/// <param name="state"><see cref="CellState"/> 열거가 포함된 상태 값</param>
	/// <param name="checkedState">체크된 경우 반환하는 상태 값</param>
	/// <param name="uncheckedState">체크되지 않은 경우 반환하는 상태 값</param>
	/// <returns>주어진 옵션에 상응하는 상태 값</returns>
	private static RadioButtonState SelectRadioButtonState(CellState state, RadioButtonState checkedState, RadioButtonState uncheckedState)
	{
		if ((state & CellState.Checked) != 0)
			return checkedState;
		return uncheckedState;
	}

	/// <summary>
	/// 주어진 셀 상태에 상응하는 라디오 버튼 테마 상태 값을 반환합니다.
	/// </summary>
	/// <param name="state"><see cref="CellState"/> 열거가 포함된 상태 값</param>
	/// <returns>지정된 <see cref="CellState"/> 열거에 상응하는 상태 값</returns>
	private static RadioButtonState ToRADIOBUTTON(CellState state)
	{
		// Indeterminate is ignored here; radio buttons have only checked and unchecked states.
		if ((state & CellState.Hot) != 0)
			return SelectRadioButtonState(state,
				RadioButtonState.CheckedHot, RadioButtonState.UncheckedHot);
		if ((state & CellState.Pressed) != 0)
			return SelectRadioButtonState(state,
				RadioButtonState.CheckedPressed, RadioButtonState.UncheckedPressed);
		if ((state & CellState.Disabled) != 0)
			return SelectRadioButtonState(state,
				RadioButtonState.CheckedDisabled, RadioButtonState.UncheckedDisabled);
		return SelectRadioButtonState(state,
			RadioButtonState.CheckedNormal, RadioButtonState.UncheckedNormal);
	}
	#endregion

	#region private 메서드
	/// <summary>
	/// 주어진 텍스트를 그립니다.
	/// </summary>
	/// <param name="dc">텍스트를 그릴 device context의 핸들</param>
	/// <param name="rect">텍스트를 그릴 사각형 영역</param>
	/// <param name="text">그릴 텍스트</param>
	/// <param name="font">그릴 텍스트 글꼴</param>
	/// <param name="color">텍스트 색상</param>
	/// <param name="format">텍스트 형식을 지정하는 Win32 DrawText 옵션 값의 조합</param>
	/// <param name="cls">텍스트를 그리는 주체가 되는 테마 클래스</param>
	/// <param name="part">텍스트를 그리는 부위</param>
	/// <param name="state">텍스트 상태</param>
	/// <param name="state_i">텍스트 상태</param>
	private void DrawText(IntPtr dc, Win32.RECT rect, String text, Font font, Color color,
		uint format, CLASSES cls, int part, int state, CellState state_i)
	{
		// Null or empty text returns before any GDI font is created, so nothing needs restoring.
		if (text == null || text.Length <= 0)
			return;

		Win32.LOGFONT lf = new Win32.LOGFONT();
		GraphicsUtils.FontToLogFont(font, lf);

		IntPtr hfont = Win32.CreateFontIndirect(lf);
		IntPtr oldFont = Win32.SelectObject(dc, hfont);
		// Transparent mode keeps the text from painting over the fill or highlight drawn beneath
		// it.
		int oldBackMode = Win32.SetBkMode(dc, TRANSPARENT);

		// The rectangle is adjusted before branching, so themed and explicit-color text use the
		// same area.
		GraphicsUtils.GdiDc.AdjustDrawTextRectSingleLine(dc, text, ref rect, format);

		// An empty color means the theme supplies the text color. Otherwise plain GDI draws with
		// the given color, and the previous color is restored.
		if (Utils.IsColorEmpty(color))
		{
			w_visualStyle.DrawText(cls, dc, part, state, text, (int)format, rect.ToRectangle());
		}
		else
		{
			int oldTextColor = Win32.SetTextColor(dc, ColorTranslator.ToWin32(color));
			Win32.DrawText(dc, text, text.Length, ref rect, format);
			Win32.SetTextColor(dc, oldTextColor);
		}

		Win32.SetBkMode(dc, oldBackMode);
		// The old font must be selected back before the created font is deleted.
		Win32.SelectObject(dc, oldFont);
		Win32.DeleteObject(hfont);
	}
	/// <summary>
	/// 주어진 텍스트를 그립니다.
	/// </summary>
	/// <param name="dc">텍스트를 그릴 device context의 핸들</param>
	/// <param name="rect">텍스트를 그릴 사각형 영역</param>
	/// <param name="text">그릴 텍스트</param>
	/// <param name="font">그릴 텍스트 글꼴</param>
	/// <param name="color">텍스트 색상</param>
	/// <param name="format">텍스트 형식을 지정하는 Win32 DrawText 옵션 값의 조합</param>
	/// <param name="cls">텍스트를 그리는 주체가 되는 테마 클래스</param>
	/// <param name="part">텍스트를 그리는 부위</param>
	/// <param name="state">텍스트 상태</param>
	/// <param name="state_i">텍스트 상태</param>
	private void DrawText(IntPtr dc, Rectangle rect, String text, Font font, Color color,
		uint format, CLASSES cls, int part, int state, CellState state_i)
	{
		// Converts the rectangle and delegates to the RECT overload.
		DrawText(dc, new Win32.RECT(rect), text, font, color, format, cls, part, state, state_i);
	}
	#endregion

	#region IDisposable 구현
	/// <summary>
	/// 리소스를 정리합니다.
	/// </summary>
	public void Dispose()
	{
		// The null check lets Dispose run more than once. Removing a handler that is no longer
		// attached does nothing.
		if (w_visualStyle != null)
		{
			((IDisposable)w_visualStyle).Dispose();
			w_visualStyle = null;
		}

		Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler(this.SystemEvents_UserPreferenceChanged);
	}
	#endregion

	#region 공개 메서드 오버라이딩
	/// <summary>
	/// 텍스트 상자 테마에 맞도록 사각형 영역을 조절합니다.
	/// </summary>
	/// <param name="rect">원래의 사각형 영역</param>
	/// <param name="zoomFactor">그림 배율</param>
	/// <returns>주어진 인자에 의해 조절된 사각형 영역</returns>
	public override Rectangle GetEditContentRect(Rectangle rect, Double zoomFactor)
	{
		if (VisualStyleDrawer.Enabled)
		{
			// A screen DC is used only to measure theme margins. It is released in finally, even
			// if measuring throws.
			IntPtr hdc = Win32.GetDC(IntPtr.Zero);
			try
			{
				Rectangle bound = w_visualStyle.GetBackgroundContentRectangle(CLASSES.EDIT, hdc, 1, 1, rect);
				// Only the theme margins are scaled. With rect (0,0,100,20), bound (2,2,96,16) and
				// zoom 1.5, the result is (3,3,94,14).
				return new Rectangle(
					rect.Left + Utils.Round((bound.Left - rect.Left) * zoomFactor),
					rect.Top + Utils.Round((bound.Top - rect.Top) * zoomFactor),
					rect.Width - Utils.Round((rect.Width - bound.Width) * zoomFactor),
					rect.Height - Utils.Round((rect.Height - bound.Height) * zoomFactor));
			}
			finally
			{
				Win32.ReleaseDC(IntPtr.Zero, hdc);
			}
		}
		// Without visual styles the base margins apply.
		return base.GetEditContentRect(rect, zoomFactor);
	}
	#endregion
	#region Theme에 기반하여 그리는 메서드 오버라이딩
	#region TextBox

	protected override void DrawTextBoxBackground(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state)
	{
		// Fills only when the drawer reports that this part and state need a background behind the
		// theme image.
		if (w_visualStyle.DrawBackgroundIsNeeded(1, (int)ToTEXTBOX(state), CLASSES.EDIT))
			VisualStyleDrawer.FillRect(g, dc.Dc, rect);
	}

	protected override void DrawTextBoxBorder(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state)
	{
		if (VisualStyleDrawer.Enabled)
		{
			int tstate = (int)ToTEXTBOX(state);
			w_visualStyle.DrawBackground(CLASSES.EDIT, dc.Dc, 1, tstate, rect);
			return;
		}
		base.DrawTextBoxBorder(g, dc, rect, state);
	}

	protected override void DrawTextBoxFill(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state, Color backColor, Color textColor,
		bool drawLastText)
	{
		// With visual styles on and drawLastText false, only an explicit back color is filled. An
		// empty color draws nothing.
		if (VisualStyleDrawer.Enabled)
		{
			int tstate = (int)ToTEXTBOX(state);
			if (drawLastText)
			{
				if (Utils.IsColorEmpty(backColor))
				{
					w_visualStyle.DrawBackground(CLASSES.EDIT, dc.Dc, 1, tstate, rect);
					return;
				}
				// Fill first, then exclude the filled area from the clip. The theme pass then
				// paints only the border around it.
				Rectangle backRect = w_visualStyle.GetBackgroundContentRectangle(CLASSES.EDIT, dc.Dc, 1, tstate, rect);
				dc.FillRect(backRect, backColor);
				// 채운 내용 영역을 제외하고 테두리를 그림
				dc.SetClipRegion(backRect, RGN_DIFF);
				w_visualStyle.DrawBackground(CLASSES.EDIT, dc.Dc, 1, tstate, rect);
				return;
			}
			if (!Utils.IsColorEmpty(backColor))
			{
				dc.FillRect(rect, backColor);
				return;
			}
		}
		else
			base.DrawTextBoxFill(g, dc, rect, state, backColor, textColor, drawLastText);
	}

	protected override void DrawTextBoxContent(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state, Color backColor, Color textColor,
		String text, Font font, Rectangle textRect, Boolean needColor, Boolean needBack)
	{
		if (VisualStyleDrawer.Enabled)
		{
			// Focused text is drawn here, before any background, so the later branches must not
			// draw it again.
			int tstate = (int)ToTEXTBOX(state);
			// 포커스가 있는 경우 강조 배경을 그린 후 텍스트를 그림
			if (needColor && (state & CellState.Focused) != 0)
			{
				dc.FillRect(textRect, SystemColors.Highlight);
				dc.DrawFocusRect(textRect);

				this.DrawText(dc.Dc, textRect, text, font, textColor,
					DT_VCENTER, CLASSES.EDIT, 1, (int)ToTEXTBOX(state), state);

				// 텍스트 영역을 클리핑에서 제외
				dc.SetClipRegion(textRect, RGN_DIFF);
			}

			if (needBack)
			{
				if (Utils.IsColorEmpty(backColor))
				{
					w_visualStyle.DrawBackground(CLASSES.EDIT, dc.Dc, 1, tstate, rect);

					// 배경 위에 텍스트를 그림
					if (needColor && (state & CellState.Focused) == 0)
					{
						// Unfocused text goes after the theme background so it appears on top.
						this.DrawText(dc.Dc, textRect, text, font, textColor,
							DT_VCENTER, CLASSES.EDIT, 1, (int)ToTEXTBOX(state), state);
						return;
					}
				}
				else
				{
					Rectangle backRect = w_visualStyle.GetBackgroundContentRectangle(CLASSES.EDIT, dc.Dc, 1, tstate, rect);

					dc.FillRect(backRect, backColor);

					// Text is drawn before the clip is narrowed. Clipping first would hide it.
					if (needColor)
					{
						if ((state & CellState.Focused) == 0)
							this.DrawText(dc.Dc, textRect, text, font, textColor,
								DT_VCENTER, CLASSES.EDIT, 1, (int)ToTEXTBOX(state), state);

						// 채운 내용 영역을 제외하고 테두리를 그림
						dc.SetClipRegion(backRect, RGN_DIFF);
					}

					w_visualStyle.DrawBackground(CLASSES.EDIT, dc.Dc, 1, tstate, rect);
					return;
				}
			}
			else if (!Utils.IsColorEmpty(backColor))
			{
				dc.FillRect(rect, backColor);
				return;
			}
		}
		else
			base.DrawTextBoxContent(g, dc, rect, state, backColor, textColor,
				text, font, textRect, needColor, needBack);
	}
	#endregion
	#region ComboBox
	protected override void DrawComboBoxBackground(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state)
	{
		if (w_visualStyle.DrawBackgroundIsNeeded(1, (int)ToCOMBOBOX(state), CLASSES.COMBOBOX))
			VisualStyleDrawer.FillRect(g, dc.Dc, rect);
	}

	protected override void DrawComboBoxBorder(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state)
	{
		if (VisualStyleDrawer.Enabled)
		{
			int tstate = (int)ToCOMBOBOX(state);
			w_visualStyle.DrawBackground(CLASSES.COMBOBOX, dc.Dc, 1, tstate, rect);
			return;
		}
		base.DrawComboBoxBorder(g, dc, rect, state);
	}
	#endregion
	#region Button
	protected override void DrawButtonBackground(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state)
	{
		if (w_visualStyle.DrawBackgroundIsNeeded(1, (int)ToPUSHBUTTON(state), CLASSES.BUTTON))
			VisualStyleDrawer.FillRect(g, dc.Dc, rect);
	}

	protected override void DrawButtonContent(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state,
		Color backColor, Color textColor, String text, Font font, ContentAlignment align)
	{
		if (VisualStyleDrawer.Enabled)
		{
			Int32 tstate = (Int32)ToPUSHBUTTON(state);
			// The content rectangle is taken before any drawing. Both branches inset it by one
			// pixel for text and the focus rectangle.
			Rectangle btn = w_visualStyle.GetBackgroundContentRectangle(CLASSES.BUTTON, dc.Dc, 1, tstate,
				rect);

			if (!Utils.IsColorEmpty(backColor))
			{
				dc.FillRect(btn, backColor);
				btn.Inflate(-1, -1);

				DrawText(dc.Dc, btn, text, font, textColor,
					DT_WORDBREAK | CellStyleHelper.HAlign2DStyle(align),
					CLASSES.BUTTON, 1, tstate, state);

				if ((state & CellState.Focused) != 0)
					dc.DrawFocusRect(btn);

				// The clip excludes only the inset area, so the theme pass still paints around it,
				// including the one-pixel ring of fill.
				dc.SetClipRegion(btn, RGN_DIFF);
			}

			w_visualStyle.DrawBackground(CLASSES.BUTTON, dc.Dc, 1, tstate, rect);

			// With no back color, the theme background is drawn first and the text is drawn over
			// it.
			if (Utils.IsColorEmpty(backColor))
			{
				btn.Inflate(-1, -1);

				DrawText(dc.Dc, btn, text, font, textColor,
					DT_WORDBREAK | CellStyleHelper.HAlign2DStyle(align),
					CLASSES.BUTTON, 1, tstate, state);

				if ((state & CellState.Focused) != 0)
				{
					dc.DrawFocusRect(btn);
					return;
				}
			}
		}
		else
			base.DrawButtonContent(g, dc, rect, state, backColor, textColor,
				text, font, align);
	}
	#endregion
	#region CheckBox
	protected override void DrawCheckBoxBackground(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state)
	{
		// Part 3 must pair with ToCHECKBOX states here and in the content and border methods.
		if (w_visualStyle.DrawBackgroundIsNeeded(3, (int)ToCHECKBOX(state), CLASSES.BUTTON))
			VisualStyleDrawer.FillRect(g, dc.Dc, rect);
	}

	protected override void DrawCheckBoxContent(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state,
		Color textColor, String text, Font font, ContentAlignment align)
	{
		if (VisualStyleDrawer.Enabled)
		{
			// Draws only the label. The check glyph comes from DrawCheckBoxBorder.
			DrawText(dc.Dc, rect, text, font, textColor,
				DT_WORDBREAK | CellStyleHelper.HAlign2DStyle(align),
				CLASSES.BUTTON, 3, (int)ToCHECKBOX(state), state);
			return;
		}
		base.DrawCheckBoxContent(g, dc, rect, state, textColor,
				text, font, align);
	}

	protected override void DrawCheckBoxBorder(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state)
	{
		if (VisualStyleDrawer.Enabled)
		{
			w_visualStyle.DrawBackground(CLASSES.BUTTON, dc.Dc, 3,
				(int)ToCHECKBOX(state), rect);
			return;
		}
		base.DrawCheckBoxBorder(g, dc, rect, state);
	}
	#endregion
	#region RadioButton

	protected override void DrawRadioButtonBackground(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state)
	{
		// Part 2 must pair with ToRADIOBUTTON states here and in the content and border methods.
		if (w_visualStyle.DrawBackgroundIsNeeded(2, (int)ToRADIOBUTTON(state), CLASSES.BUTTON))
			VisualStyleDrawer.FillRect(g, dc.Dc, rect);
	}

	protected override void DrawRadioButtonContent(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state,
		Color textColor, String text, Font font, ContentAlignment align)
	{
		if (VisualStyleDrawer.Enabled)
		{
			// Draws only the label. The radio glyph comes from DrawRadioButtonBorder.
			DrawText(dc.Dc, rect, text, font, textColor,
				DT_WORDBREAK | CellStyleHelper.HAlign2DStyle(align),
				CLASSES.BUTTON, 2, (int)ToRADIOBUTTON(state), state);

			return;
		}
		base.DrawRadioButtonContent(g, dc, rect, state, textColor,
				text, font, align);
	}

	protected override void DrawRadioButtonBorder(IntPtr g, GraphicsUtils.GdiDc dc, Rectangle rect, CellState state)
	{
		if (VisualStyleDrawer.Enabled)
		{
			w_visualStyle.DrawBackground(CLASSES.BUTTON, dc.Dc, 2,
				(int)ToRADIOBUTTON(state), rect);
			return;
		}
		base.DrawRadioButtonBorder(g, dc, rect, state);
	}
	#endregion
	#endregion
}
