/*
 * Holds a report's watermark settings (a picture or a text, plus alignment, colour, font, angle,
 * opacity and page visibility) and turns them into one render fragment per page. Property setters
 * ignore unchanged values. Otherwise they clear the cached style through RefreshStyle and tell the
 * owning report through OnObjectChanged. AttachStyle must run before CreateRenderFragment so that
 * styleBinding exists; each render then reuses the shared style and dictionary image until a
 * setter or DetachStyle clears them. Persistence goes through a static PropertyTable that pairs
 * each stored property name with a writer and a reader lambda.
 */
using System;
using System.Windows;
using System.Windows.Media;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.Util;

namespace C1.WPF.FlexReport
{
	/// <summary>
	/// Details for display watermark on report.
	/// </summary>
	public class Watermark : IC1Serializable
	{
#region Private fields

        /// <summary>
        /// One table is built for the type and shared by every instance, because it holds only
        /// lambdas that take the instance as an argument.
        /// </summary>
        static readonly PropertyTable _props = new PropertyTable();

		// defaults
		private const WatermarkVisibility _defVisibility = WatermarkVisibility.AllPages;
		private const PictureScaleEnum _defPictureScale = PictureScaleEnum.Clip;
		private const PictureAlignEnum _defPictureAlign = PictureAlignEnum.CenterMiddle;
		private const FieldAlignEnum _defTextAlign = FieldAlignEnum.CenterMiddle;
		/// <summary>
		/// The DefaultValue attribute on ForeColor needs a compile-time constant, so the default
		/// colour is also kept as a string. The Color value itself lives in the static readonly
		/// field below.
		/// </summary>
		private const string _defForeColorStr = "Black";
		private static readonly System.Windows.Media.Color _defForeColor = C1Colors.Black;
		private const float _defTextAngle = 0.0f;
		private const bool _defWordWrap = true;
		private const double _defLineSpacing = 100.0;
		/// <summary>
		/// default(WritingMode) and default(TextFitMode) are the enums' zero values.
		/// </summary>
		private const WritingMode _defWritingMode = default(WritingMode);
		private const TextFitMode _defTextFitMode = default(TextFitMode);

		private const double _defOpacity = 1.0;

		// fields
		C1FlexReport _owner;
		/// <summary>
		/// Null means no picture. When it holds an image, the picture takes precedence over the
		/// text at render time.
		/// </summary>
		internal PictureHolder pictureData;
		internal PictureScaleEnum pictureScaleValue;
		private string _text;
		internal System.Windows.Media.Color foreColorValue;
		private float _textAngle;
		private FontHolder _font;
		private WritingMode _writingMode;
		private TextFitMode _textFitMode;

		/// <summary>
		/// These three fields start at their defaults here. The colour and font start in the
		/// constructor.
		/// </summary>
		internal WatermarkVisibility visibilityValue = _defVisibility;
		internal PictureAlignEnum pictureAlignValue = _defPictureAlign;
		internal FieldAlignEnum alignValue = _defTextAlign;

		private double _lineSpacing = _defLineSpacing;
		private bool _wordWrap = _defWordWrap;
		private double _opacity = _defOpacity;

		// runtime.
		internal DictionaryImage imageObject;
		/// <summary>
		/// imageObject and styleBinding are runtime caches and are not serialized. imageObject is
		/// created on the first render and reused for later pages. styleBinding is null until
		/// AttachStyle runs and again after DetachStyle.
		/// </summary>
		internal StyleCache styleBinding;

		#endregion Private fields

		#region Ctor

		/// <summary>
		/// Creates the font holder and subscribes to its change event, so edits made directly on
		/// Font also refresh the style and notify the report.
		/// </summary>
		internal Watermark(C1FlexReport owner)
		{
			_owner = owner;

			foreColorValue = _defForeColor;

			_font = new FontHolder(null);
			_font.PropertyChanged += OnFontChanged;
		}

		/// <summary>
		/// Clears the cached style first, so the next render picks up the new font, and then tells
		/// the report that its definition changed.
		/// </summary>
		internal virtual void OnFontChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RefreshStyle();
			OnObjectChanged();
		}

		#endregion Ctor

		#region Private methods

		/// <summary>
		/// Forwards every change to the owner, so _owner must be set for any setter that reaches
		/// this method.
		/// </summary>
		private void OnObjectChanged()
		{
			_owner.OnReportDefinitionChanged();
		}

		/// <summary>
		/// Folds Opacity into the colour's alpha channel. For example, alpha 255 at Opacity 0.5
		/// gives 127.5, and Math.Round (round half to even) makes it 128. At Opacity 1 the colour
		/// is returned unchanged.
		/// </summary>
		private System.Windows.Media.Color GetForeColor(System.Windows.Media.Color c)
		{
			if (this.Opacity == 1)
			{
				return c;
			}

			return C1.WPF.Document.C1Colors.FromArgb(
				(byte)Math.Round(c.A * this.Opacity),
				c.R, c.G, c.B);
		}

		#endregion Private methods

		#region Runtime methods

		/// <summary>
		/// Builds a style cache over the document style's children. It also drops any previous
		/// dictionary image so that the next render registers a new one for this document.
		/// </summary>
		internal virtual void AttachStyle()
		{
			styleBinding = new StyleCache(_owner.Document.Style.Children);
			imageObject = null;
		}

		/// <summary>
		/// Drops both runtime caches. RefreshStyle then does nothing until AttachStyle runs again.
		/// </summary>
		internal virtual void DetachStyle()
		{
			styleBinding = null;
			imageObject = null;
		}

		/// <summary>
		/// Resetting the cache makes the next CreateRenderFragment resolve a new shared style from
		/// the current property values. Without an attached cache this call does nothing.
		/// </summary>
		internal virtual void RefreshStyle()
		{
			if (styleBinding != null)
			{
				styleBinding.Reset();
			}
		}

		/// <summary>
		/// Returns null when the watermark is hidden for this page or has nothing to draw.
		/// Otherwise it returns an image or text fragment that covers the page area inside the
		/// margins.
		/// </summary>
		internal RenderFragment CreateRenderFragment(C1.WPF.Document.C1Page page, string cultureName)
		{
			// PageIndex counts from zero. AllButFirstPage skips index 0, FirstPage skips every
			// index above 0, and AllPages passes through all three checks.
			if (visibilityValue == WatermarkVisibility.Hide)
			{
				return null;
			}
			if (visibilityValue == WatermarkVisibility.AllButFirstPage && page.PageIndex == 0)
			{
				return null;
			}
			if (visibilityValue == WatermarkVisibility.FirstPage && page.PageIndex > 0)
			{
				return null;
			}

			RenderObject itemValue = null;
			RenderFragment result = null;

			// image
			if (pictureData != null && pictureData.Image != null)
			{
				// A picture whose scale is Hide yields no fragment at all. The text is not used in
				// its place, because the text branch only runs when no picture image exists.
				if (pictureScaleValue != PictureScaleEnum.Hide)
				{
					// create and share dictionary image
					if (imageObject == null)
					{
						// One dictionary image is registered per attachment and referenced by name
						// from every page's RenderImage. This avoids storing the picture once per
						// page.
						imageObject = _owner.AddDictionaryImage(cultureName);
						imageObject.Image = new C1.WPF.Document.C1Image(pictureData.Image);
					}

					itemValue = new RenderImage();
					result = new RenderImageFragment((RenderImage)itemValue);

					((RenderImage)itemValue).ImageName = imageObject.Name;

					// create shared style
					if (styleBinding.CurrentStyle == null)
					{
						// The style is resolved only when the cache is empty, that is, on the
						// first render after AttachStyle or after a setter called RefreshStyle.
						PictureAlignStyle picStyle = new PictureAlignStyle();
						picStyle.PictureAlign = this.PictureAlign;
						picStyle.PictureScale = this.PictureScale;

						styleBinding.Resolve(picStyle);
					}
				}
			}
			else if (!string.IsNullOrEmpty(_text))
			{
				// Reached only when there is no picture image, so the text is drawn only when no
				// picture is set.
				itemValue = new RenderValue();
				result = new RenderValueFragment((RenderValue)itemValue);

				((RenderValue)itemValue).Value = _text;

				// create shared style
				if (styleBinding.CurrentStyle == null)
				{
					TextStyle textStyle = new TextStyle();

					// Splits the combined field alignment, for example CenterMiddle, into separate
					// horizontal and vertical parts for the style.
					ReportConverter.SplitFieldAlign(this.alignValue, null, out textStyle.HorzAlign, out textStyle.VertAlign);
					// Opacity is applied by lowering the colour's alpha here, not through a
					// separate style setting.
					textStyle.ForeColor = GetForeColor(this.ForeColor);

					// resolve font
					_owner?.InitializeKinsoku(this.Font, this.Text);
					// Font data is taken only when the font has embedded data; otherwise FontData
					// stays null.
					textStyle.FontData = this.Font.EmbeddedFont?.Data;
					textStyle.FontInfo = this.Font.EffectiveFont;

					textStyle.Angle = this.TextAngle;
					textStyle.LineSpacing = this.LineSpacing;
					textStyle.WordWrap = this.WordWrap;
					textStyle.WritingMode = this.WritingMode;
					textStyle.TextFitMode = _textFitMode;

					styleBinding.Resolve(textStyle);
				}
			}

			if (result != null)
			{
				// The item inherits the shared style. For example, a FullWidth of 850 with 50
				// margins on the left and right gives X = 50 and Width = 750, and the height is
				// computed the same way.
				itemValue.Style.Parents = styleBinding.CurrentStyle;
				result.Bounds = new Rect(page.Margins.Left, page.Margins.Top, page.FullWidth - page.Margins.Left - page.Margins.Right, page.FullHeight - page.Margins.Top - page.Margins.Bottom);
			}

			return result;
		}
		#endregion Runtime methods

		#region Serialization

		private bool ShouldSerializePicture()
		{
			return pictureData != null && pictureData.ShouldSerialize();
		}

		private void ResetPicture()
		{
			pictureData = null;
		}

		private bool ShouldSerializeFont()
		{
			return _font.ShouldSerialize();
		}

		private void ResetFont()
		{
			_font.Reset();
		}

		/// <summary>
		/// Returns true if the picture should be serialized, or the text is non-empty, or any of
		/// the listed settings differs from its default.
		/// </summary>
		internal bool ShouldSerialize()
		{
			if (pictureData != null && pictureData.ShouldSerialize())
			{
				return true;
			}

			return visibilityValue != _defVisibility
				|| pictureScaleValue != _defPictureScale
				|| pictureAlignValue != _defPictureAlign
				|| !string.IsNullOrEmpty(_text)
				|| alignValue != _defTextAlign
				|| foreColorValue != _defForeColor
				|| _textAngle != _defTextAngle
				|| ShouldSerializeFont()
				|| _lineSpacing != _defLineSpacing
				|| _writingMode != _defWritingMode 
				|| _textFitMode != _defTextFitMode
				|| _opacity != _defOpacity;
		}

		/// <summary>
		/// Both directions delegate to the shared property table, which reads and writes the fields
		/// directly without going through the setters.
		/// </summary>
		void IC1Serializable.Serialize(C1WriterBase writer)
		{
            _props.Serialize(writer, this);
		}

		void IC1Serializable.Deserialize(C1ReaderBase reader)
		{
            _props.Deserialize(reader, this);
        }

		void IC1Serializable.ReadProp(C1ReaderBase reader)
		{
		}

        /// <summary>
        /// Registers each stored name with a writer and a reader. Every writer call receives the
        /// matching default constant alongside the current value.
        /// </summary>
        private class PropertyTable : C1PropsTable<Watermark>
        {
            public const string VisibilityName = "Visibility";
            public const string PictureName="Picture";
            public const string PictureScaleName="PictureScale";
            public const string PictureAlignName="PictureAlign";
            public const string TextName="Text";
            public const string AlignName="Align";
            public const string ForeColorName="ForeColor";
            public const string TextAngleName="TextAngle";
            public const string FontName="Font";
            public const string LineSpacingName="LineSpacing";
            public const string WritingModeName="WritingMode";
            public const string TextFitModeName="TextFitMode";
            public const string WordWrapName="WordWrap";
            public const string OpacityName="Opacity";
            
            /// <summary>
            /// Initializes a new instance of the <see cref="PropertyTable"/> class.
            /// </summary>
            public PropertyTable()
            {
                RegisterProp(VisibilityName, (w, o) => w.WriteEnum<WatermarkVisibility>(VisibilityName, o.visibilityValue, WatermarkVisibility.AllPages), (r, o) => o.visibilityValue = r.ReadEnum<WatermarkVisibility>());
                // The picture is written only when one exists. Reading always creates a new
                // PictureHolder and fills it from the reader.
                RegisterProp(PictureName, (w, o) => { if (o.pictureData != null) w.WriteObject(PictureName, o.pictureData, false, false); }, (r, o) => { o.pictureData = new PictureHolder(); r.ReadObject(o.pictureData, null); });
                RegisterProp(PictureAlignName, (sw, obj) => sw.WriteEnum<PictureAlignEnum>(PictureAlignName, obj.pictureAlignValue, _defPictureAlign), (sr, obj) => obj.pictureAlignValue = sr.ReadEnum<PictureAlignEnum>());
                RegisterProp(PictureScaleName, (sw, obj) => sw.WriteEnum<PictureScaleEnum>(PictureScaleName, obj.pictureScaleValue, _defPictureScale), (sr, obj) => obj.pictureScaleValue = sr.ReadEnum<PictureScaleEnum>());
                // The text is written only when it is neither null nor empty.
                RegisterProp(TextName, (sw, obj) => sw.WriteIfNotNullOrEmpty(TextName, obj._text), (sr, obj) => obj._text = sr.ReadString());
                RegisterProp(AlignName, (sw, obj) => sw.WriteEnum<FieldAlignEnum>(AlignName, obj.alignValue, _defTextAlign), (sr, obj) => obj.alignValue = sr.ReadEnum<FieldAlignEnum>());
                RegisterProp(ForeColorName, (sw, obj) => sw.WriteColor(ForeColorName, obj.foreColorValue, _defForeColor), (sr, obj) => obj.foreColorValue = sr.ReadColor());
                RegisterProp(TextAngleName, (sw, obj) => sw.WriteFloat(TextAngleName, obj._textAngle, _defTextAngle), (sr, obj) => obj._textAngle = sr.ReadFloat());
                RegisterProp(WordWrapName, (sw, obj) => sw.WriteBool(WordWrapName, obj._wordWrap, _defWordWrap), (sr, obj) => obj._wordWrap = sr.ReadBool());
                // The font is read into the existing holder rather than a new one, so the
                // PropertyChanged subscription made in the constructor stays in place.
                RegisterProp(FontName, (sw, obj) => FontSerializer2.WriteFont(sw, FontName, obj._font), (sr, obj) => FontSerializer2.ReadFont(sr, obj._font));
                RegisterProp(LineSpacingName, (sw, obj) => sw.WriteDouble(LineSpacingName, obj._lineSpacing, _defLineSpacing), (sr, obj) => obj._lineSpacing = sr.ReadDouble());
                RegisterProp(WritingModeName, (sw, obj) => sw.WriteEnum(WritingModeName, obj._writingMode, _defWritingMode), (sr, obj) => obj._writingMode = sr.ReadEnum<WritingMode>());
                RegisterProp(TextFitModeName, (sw, obj) => sw.WriteEnum(TextFitModeName, obj._textFitMode, _defTextFitMode), (sr, obj) => obj._textFitMode = sr.ReadEnum<TextFitMode>());
                RegisterProp(OpacityName, (sw, obj) => sw.WriteDouble(OpacityName, obj._opacity, _defOpacity), (sr, obj) => obj._opacity = sr.ReadDouble());
            }
        }

		#endregion Serialization

		#region Styles

		/// <summary>
		/// Style applier for the picture. Apply turns the scale and alignment pair into one
		/// ImageAlign value.
		/// </summary>
		private class PictureAlignStyle : StyleApplier
		{
			public PictureAlignEnum PictureAlign;
			public PictureScaleEnum PictureScale;

			public override void Apply(C1.WPF.Document.Style style)
			{
				C1.WPF.Document.ImageAlign imageAlign = ReportConverter.CreateImageAlign(PictureScale, PictureAlign);
				style.ImageAlign = imageAlign;
			}

			public override bool Equals(object obj)
			{
				PictureAlignStyle other = obj as PictureAlignStyle;
				if (other == null)
				{
					return false;
				}

				// Two instances are equal when both the alignment and the scale match.
				return PictureAlign == other.PictureAlign && PictureScale == other.PictureScale;
			}

			public override int GetHashCode()
			{
				// XOR of the two enum values, so equal instances always get equal hash codes.
				return (int)PictureAlign ^ (int)PictureScale;
			}
		}

		/// <summary>
		/// Style applier for the text. It carries every text setting that CreateRenderFragment
		/// gathers and copies them onto the document style in Apply.
		/// </summary>
		private class TextStyle : StyleApplier
		{
			public AlignHorzEnum HorzAlign;
			public AlignVertEnum VertAlign;
			public float Angle;
			public double LineSpacing;
			public bool WordWrap;
			public WritingMode WritingMode;
			public TextFitMode TextFitMode;
			public System.Windows.Media.Color ForeColor;
			public byte[] FontData;
			public C1.WPF.Document.Util.Font FontInfo;

			public override void Apply(C1.WPF.Document.Style style)
			{
				style.TextAlignHorz = HorzAlign;
				style.TextAlignVert = VertAlign;
				style.WritingMode = WritingMode;
				style.WordWrap = WordWrap;
				// The style stores line spacing as a float, so the double value is narrowed here.
				style.LineSpacing = (float)LineSpacing;
				style.TextAngle = Angle;
				style.TextFitMode = TextFitMode;
				style.ForeColor = ForeColor;
				StyleApplier.ApplyFont(FontInfo, style, FontData);
			}

			public override bool Equals(object obj)
			{
				TextStyle other = obj as TextStyle;
				if (other == null)
				{
					return false;
				}

				// Equal instances need matching base state and matching fields. Colours are
				// compared through C1Colors.AreColorsEqual, and the font through FontInfo.Equals.
				return base.Equals(obj)
					&& HorzAlign == other.HorzAlign
					&& VertAlign == other.VertAlign
					&& Angle == other.Angle
					&& LineSpacing == other.LineSpacing
					&& WordWrap == other.WordWrap
					&& WritingMode == other.WritingMode
					&& TextFitMode == other.TextFitMode
					&& C1Colors.AreColorsEqual(ForeColor, other.ForeColor)
					&& FontInfo.Equals(other.FontInfo);
			}

			public override int GetHashCode()
			{
				// Angle and LineSpacing are truncated to int for the hash. For example, 100.0 and
				// 100.4 hash the same, but Equals still tells them apart.
				return base.GetHashCode()
					^ (int)HorzAlign
					^ (int)VertAlign
					^ (int)Angle
					^ (int)LineSpacing
					^ (WordWrap ? 1 : 0)
					^ (int)WritingMode
					^ (int)TextFitMode
					^ C1Colors.ToArgb(ForeColor)
					^ FontInfo.GetHashCode();
			}
		}

		#endregion Styles

		#region Public methods
		/// <summary>
		/// Return a string that represents the watermark:
		/// the picture, the text or [None].
		/// </summary>
		/// <returns>String representation of this watermark</returns>
		public override string ToString()
		{
			// Shows the picture only when it would be serialized, then falls back to the text,
			// then to the localized none string.
			if (this.pictureData != null && this.pictureData.ShouldSerialize())
			{
				return this.pictureData.ToString();
			}
			else if (!string.IsNullOrEmpty(this._text))
			{
				return this._text;
			}

			return Strings.GetNoneInBrackets();
		}

		/// <summary>
		/// Assigns the specified <see cref="C1.WPF.FlexReport.Watermark"/> to this instance.
		/// </summary>
		/// <param name="source"><see cref="C1.WPF.FlexReport.Watermark"/> instance to copy from.</param>
		public void AssignFrom(Watermark source)
		{
			// Copies the settings only; the owner and the runtime caches stay unchanged. The
			// picture is copied through PictureHolder.CopyInto and the font is updated in place.
			// This method itself does not call RefreshStyle or OnObjectChanged.
			visibilityValue = source.visibilityValue;
			PictureHolder.CopyInto(ref pictureData, source.pictureData);
			pictureAlignValue = source.pictureAlignValue;
			pictureScaleValue = source.pictureScaleValue;
			_text = source._text;
			alignValue = source.alignValue;
			foreColorValue = source.foreColorValue;
			_textAngle = source._textAngle;
			_font.UpdateFrom(source._font);
			_lineSpacing = source._lineSpacing;
			_writingMode = source._writingMode;
			_textFitMode = source._textFitMode;
			_wordWrap = source._wordWrap;
			_opacity = source._opacity;
		}

		/// <summary>
		/// Resets the watermark to it's default state.
		/// </summary>
		public void Reset()
		{
			// Restores every setting to its constant default and clears the picture and text. Like
			// AssignFrom, it does not call RefreshStyle or OnObjectChanged itself.
			visibilityValue = _defVisibility;
			pictureData = null;
			pictureAlignValue = _defPictureAlign;
			pictureScaleValue = _defPictureScale;
			_text = null;
			alignValue = _defTextAlign;
			foreColorValue = _defForeColor;
			_textAngle = _defTextAngle;
			_font.Reset();
			_lineSpacing = _defLineSpacing;
			_writingMode = _defWritingMode;
			_textFitMode = _defTextFitMode;
			_wordWrap = _defWordWrap;
			_opacity = _defOpacity;

		}

		#endregion Public methods

		#region Public properties

		/// <summary>
		/// Gets or sets the visibility.
		/// </summary>
		[System.ComponentModel.DefaultValue(_defVisibility)]
		public WatermarkVisibility Visibility
		{
			get
			{
				return visibilityValue;
			}

			set
			{
				// Every setter follows this pattern: an unchanged value returns early with no
				// style reset and no change notification.
				if (visibilityValue == value)
				{
					return;
				}

				visibilityValue = value;

				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets the picture.
		/// </summary>
		public object Picture
		{
			get
			{
				return pictureData;
			}

			set
			{
				// PictureHolder.AreValuesEqual decides whether anything changed. A new value is
				// converted with the report's base path, which FromObject receives for resolving
				// the picture.
				if (PictureHolder.AreValuesEqual(pictureData, value))
				{
					return;
				}

				pictureData = PictureHolder.FromObject(value, C1.WPF.FlexReport.C1FlexReport.GetActualBasePath(_owner)) ;
				// Clearing imageObject makes the next render register a new dictionary image for
				// the new picture.
				imageObject = null;
				RefreshStyle();
				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets the align picture.
		/// </summary>
		[System.ComponentModel.DefaultValue(_defPictureAlign)]
		public PictureAlignEnum PictureAlign
		{
			get
			{
				return pictureAlignValue;
			}

			set
			{
				if (pictureAlignValue == value)
				{
					return;
				}

				pictureAlignValue = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets the image scale.
		/// </summary>
		[System.ComponentModel.DefaultValue(_defPictureScale)]
		public PictureScaleEnum PictureScale
		{
			get
			{
				return pictureScaleValue;
			}

			set
			{
				if (pictureScaleValue == value)
				{
					return;
				}

				pictureScaleValue = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}


		/// <summary>
		/// Gets or sets the text value. Overriden by image.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		public string Text
		{
			get
			{
				return _text;
			}

			set
			{
				// Uses string equality, so setting the same text again, or null over null, does
				// nothing.
				if (_text == value)
				{
					return;
				}

				_text = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets the WritingMode.
		/// </summary>
		[System.ComponentModel.DefaultValue(_defWritingMode)]
		public WritingMode WritingMode
		{
			get
			{
				return _writingMode;
			}

			set
			{
				if (_writingMode == value)
				{
					return;
				}

				_writingMode = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets the align text.
		/// </summary>
		[System.ComponentModel.DefaultValue(_defTextAlign)]
		public FieldAlignEnum Align
		{
			get
			{
				return alignValue;
			}

			set
			{
				if (alignValue == value)
				{
					return;
				}

				alignValue = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets the color of the fore.
		/// </summary>
		/// <value>
		/// The color of the fore.
		/// </value>
		[System.ComponentModel.DefaultValue(typeof(System.Windows.Media.Color), _defForeColorStr)]
		public System.Windows.Media.Color ForeColor
		{
			get
			{
				return foreColorValue;
			}

			set
			{
				// Compares the Color structs by value.
				if (foreColorValue == value)
				{
					return;
				}

				foreColorValue = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets the angle for text rotation
		/// </summary>
		[System.ComponentModel.DefaultValue(_defTextAngle)]
		public float TextAngle
		{
			get
			{
				return _textAngle;
			}

			set
			{
				if (_textAngle == value)
				{
					return;
				}

				_textAngle = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether determines whether text should be
		/// wrapped in the control as it reaches the width of the control.
		/// </summary>
		[System.ComponentModel.DefaultValue(_defWordWrap)]
		public bool WordWrap
		{
			get
			{
				return _wordWrap;
			}

			set
			{
				if (_wordWrap == value)
				{
					return;
				}

				_wordWrap = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets the font details.
		/// </summary>
		public FontHolder Font
		{
			get
			{
				return _font;
			}

			set
			{
				// UpdateFrom copies the given font into the existing holder and returns false when
				// nothing changed, in which case nothing is refreshed.
				if (!_font.UpdateFrom(value))
				{
					return;
				}

				// Runs the same handler as an edit made directly on the holder.
				OnFontChanged(_font, new System.ComponentModel.PropertyChangedEventArgs("Font"));
			}
		}

		/// <summary>
		/// Gets or sets the line spacing (percents).
		/// </summary>
		[System.ComponentModel.DefaultValue(_defLineSpacing)]
		public double LineSpacing
		{
			get
			{
				return _lineSpacing;
			}

			set
			{
				if (_lineSpacing == value)
				{
					return;
				}

				_lineSpacing = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}

		/// <summary>
		/// Gets or sets the text fit mode.
		/// </summary>
		[System.ComponentModel.DefaultValue(_defTextFitMode)]
		public TextFitMode TextFitMode
		{
			get
			{
				return _textFitMode;
			}

			set
			{
				if (_textFitMode == value)
				{
					return;
				}

				_textFitMode = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}
		/// <summary>
		/// Gets or sets the opacity of the foreground of the control.
		/// </summary>
		[System.ComponentModel.DefaultValue(_defOpacity)]
		public double Opacity
		{
			get
			{
				return _opacity;
			}
			set
			{
				// The equality check comes before the range check, so setting the current value
				// again never throws.
				if (_opacity == value)
				{
					return;
				}

				// Allowed range is 0 to 1 inclusive. For example, 1.5 or -0.1 throws
				// ArgumentException and leaves the old value in place.
				if (value < 0 || value > 1.0)
				{
					throw new ArgumentException();
				}

				_opacity = value;

				RefreshStyle();
				OnObjectChanged();
			}
		}
		#endregion Public properties
	}
}
