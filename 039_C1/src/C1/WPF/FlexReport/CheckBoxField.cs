/*
 * A report field that shows a check mark beside text. The mark's state comes from a scripted
 * value, and the mark is drawn either as a picture or as a font symbol. Layout runs through
 * MeasureContent, which combines the mark size and the text size according to CheckAlign, and
 * through CreateRenderObject, which builds a container whose content area ArrangeCheckMark splits
 * into a text child and a mark child. Styles for the container, the text and the mark are resolved
 * once into caches: ResetRuntimeState creates them, InvalidateLayout empties them and
 * ClearRenderState discards them, so ResetRuntimeState must run before rendering. Mark pictures
 * are resolved per state on first use and kept until ClearRenderState or a Clear*Image call.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.Util;
namespace C1.WPF.FlexReport
{
    ///<summary>
    /// Represents a report field that displays a checkbox.
    ///</summary>
    public class CheckBoxField : TextFieldBase
    {
        #region Fields



        /// <summary>
        /// One serialization table shared by every instance; GetPropsTable returns it.
        /// </summary>
        private static readonly PropsTable2 propsTable = new PropsTable2();
        /// <summary>
        /// Gap between the mark and the text, in twips like the other measured sizes.
        /// MeasureContent adds it once when mark and text sit side by side or are stacked, and
        /// CreateRenderObject passes it to ArrangeCheckMark as the text offset.
        /// </summary>
        internal const double checkSpacing = 36;
        /// <summary>
        /// Names of embedded images loaded by the static constructor. The same strings serve as
        /// keys when the images are added to the document dictionary.
        /// </summary>
        private const string ChkBoxImg_Checked = "CheckBoxChecked.png";
        private const string ChkBoxImg_Unchecked = "CheckBoxUnchecked.png";
        private const string ChkBoxImg_Indeterminate = "CheckBoxIndeterminate.png";
        /// <summary>
        /// Glyph strings that GetSymbol returns for the symbol styles; they are measured and drawn
        /// with CheckMark.Font.
        /// </summary>
        private const string SymChkBoxChecked = "\uF0FE";
        private const string SymChkBoxUnChecked = "\uF0FD";
        private const string SymCheckBoxNone = "\uF0A8";
        private const string SymRadioButtonChecked = "\uF0A4";
        private const string SymRadioButtonUnchecked = "\uF0A1";
        /// <summary>
        /// State codes produced by CheckState and consumed by GetSymbol, MeasureCheckMark and
        /// ResolveImage. The indeterminate code arises only when the value cannot be converted to a
        /// number and ThreeState is on.
        /// </summary>
        internal const int IndeterminateValue = -1;
        internal const int UncheckedValue = 0;
        internal const int CheckedValue = 1;
        private const string StrItemFormName = "Black";
        /// <summary>
        /// Defaults applied by the constructor; the serializer's CheckAlign default and the
        /// DefaultValue attributes repeat these values.
        /// </summary>
        private const bool DefaultThreeState = false;
        private const PictureAlignEnum DefaultCheckAlign = PictureAlignEnum.LeftMiddle;
        /// <summary>
        /// Built-in pictures loaded once by the static constructor and shared by all instances;
        /// getCheckMarkPicture hands them out for the Standard style.
        /// </summary>
        private static CheckImageInfo imgChkBoxChecked;
        private static CheckImageInfo imgChkBoxUnChecked;
        private static CheckImageInfo imgChkBoxIndeterminate;
        /// <summary>
        /// Script-backed value whose numeric form decides the check state.
        /// </summary>
        private ScriptObjectValue scriptValue;
        private bool threeState;
        private ScriptStringValue scriptText;
        private CheckMark checkMark;
        private PictureAlignEnum alignment;
        /// <summary>
        /// Caches for the resolved mark style and text style, null until ResetRuntimeState creates
        /// them and null again after ClearRenderState. The mark cache holds either an image-align
        /// style or a symbol text style, whichever creation path resolves it first after a reset.
        /// </summary>
        private StyleCache checkStyle;
        private StyleCache textStyle;
        /// <summary>
        /// Per-instance picture slots, one per state, filled by getCheckMarkPicture through
        /// ResolveImage.
        /// </summary>
        private CheckImageInfo checkedImage;
        private CheckImageInfo uncheckedImage;
        private CheckImageInfo indeterminateImage;
        #endregion

        ///<summary>
        /// Initializes a new instance of the <see cref="CheckBoxField"/> class.
        ///</summary>
        public CheckBoxField()
        {
            // The script objects are created here and given this field as Owner, so Value and Text
            // are never null on a new instance.
            scriptValue = new ScriptObjectValue() { Owner = this };
            threeState = DefaultThreeState;
            scriptText = new ScriptStringValue() { Owner = this };
            checkMark = new CheckMark(this);
            alignment = DefaultCheckAlign;
        }

        /// <summary>
        /// Loads one embedded picture and records its size in twips and its name. The helper is
        /// disposed when the using block ends, after the image and the size have been taken from
        /// it.
        /// </summary>
        private static CheckImageInfo createPicture(string name)
        {
            using (C1ImageHelper helper = ReportConverter.LoadEmbeddedImage(name))
            {
                return new CheckImageInfo() { Image = new C1Image(helper), Size = ReportConverter.GetImageSizeTwips(helper), Name = name };
            }
        }

        #region Properties:
        ///<summary>
        /// Gets or sets the value content.
        ///</summary>
        public ScriptObjectValue Value
        {
            get
            {
                return scriptValue;
            }

            set
            {
                // The field keeps its own instance: the incoming object's content is assigned into
                // it rather than replacing the reference, and the change is announced only when
                // TryAssignFrom returns true.
                if (scriptValue.TryAssignFrom(value))
                {
                    OnPropertyChanged();
                }
            }
        }
        ///<summary>
        /// Gets or sets the text content.
        ///</summary>
        [System.ComponentModel.DefaultValue(null)]
        public ScriptStringValue Text
        {
            get
            {
                return scriptText;
            }

            set
            {
                // Same pattern as Value: content goes into the existing instance, and notification
                // depends on TryAssignFrom.
                if (scriptText.TryAssignFrom(value))
                {
                    OnPropertyChanged();
                }
            }
        }
        ///<summary>
        /// Gets or sets whether the checkbox allows three states.
        ///</summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool ThreeState
        {
            get
            {
                return threeState;
            }

            set
            {
                // Assigning the current value returns early, so no change notification fires.
                if (threeState == value)
                {
                    return;
                }

                threeState = value;

                OnPropertyChanged();
            }
        }
        ///<summary>
        /// Gets the check mark.
        ///</summary>
        public CheckMark CheckMark
        {
            get
            {
                return checkMark;
            }
        }
        ///<summary>
        /// Gets or sets the checkbox alignment.
        ///</summary>
        [System.ComponentModel.DefaultValue(PictureAlignEnum.LeftMiddle)]
        public PictureAlignEnum CheckAlign
        {
            get
            {
                return alignment;
            }

            set
            {
                if (alignment == value)
                {
                    return;
                }

                // Alignment affects both the measured size and the arrangement, so layout is
                // invalidated before notifying. InvalidateLayout also empties the mark style
                // cache, so the next render builds the mark style with the new alignment.
                alignment = value;

                InvalidateLayout();

                OnPropertyChanged();
            }
        }

        #endregion

        #region Object Model


        /// <summary>
        /// Passes null as the value to compare against, while ShouldSerializeText compares against
        /// an empty string.
        /// </summary>
        private bool ShouldSerializeValue()
        {
            return scriptValue.ShouldSerialize(null);
        }

        ///<summary>
        /// Resets the Value property to its default value.
        ///</summary>
        private void ResetValue()
        {
            scriptValue.ResetAll();
        }

        private bool ShouldSerializeText()
        {
            return scriptText.ShouldSerialize(string.Empty);
        }

        ///<summary>
        /// Resets the field Text property to its default value.
        ///</summary>
        public void ResetText()
        {
            scriptText.ResetAll();
        }

        private bool ShouldSerializeCheckMark()
        {
            return checkMark.ShouldSerialize();
        }

        ///<summary>
        /// Resets the CheckMark property to its default value.
        ///</summary>
        public void ResetCheckMark()
        {
            checkMark.Reset();
        }
        #endregion

        #region Internal Members
        internal override IC1PropsTable GetPropsTable()
        {
            return propsTable;
        }

        /// <summary>
        /// Converts Value to a number, and any non-zero number counts as checked: -1 or 5 yields
        /// CheckedValue and 0 yields UncheckedValue. A value that does not convert gives
        /// IndeterminateValue only when ThreeState is true, otherwise UncheckedValue. Reading it
        /// requires ParentReport to be set.
        /// </summary>
        internal int CheckState
        {
            get
            {
                int ret = 0;
                double val;
                if (!ParentReport.ScriptContext.TryToNumber(Value.Value, false, out val))
                {
                    ret = threeState ? IndeterminateValue : UncheckedValue;
                }
                else
                {
                    ret = (val != 0) ? CheckedValue : UncheckedValue;
                }

                return ret;
            }
        }

        /// <summary>
        /// Measures the mark and the text separately, then combines them by alignment. Left and
        /// right placements add the widths plus checkSpacing and take the taller height. Center top
        /// and bottom stack the heights plus the gap, and center middle overlaps the two. For a
        /// 200x200 mark and 1000x240 text at LeftMiddle the result is 1236x240. A given width or
        /// height is returned unchanged instead of the combined value.
        /// </summary>
        private void MeasureContent(double? width, double? height, out double newWidth, out double newHeight)
        {
            Size picSize = Utils.ZeroSize;
            Size valSize = Utils.ZeroSize;

            var context = ParentReport.TextMeasurement;
            // Both measurements receive the same width and height limits. The mark takes the
            // picture path or the symbol path according to CheckMark.Style.
            MeasureCheckMark(context, CheckState, width, height, ParentReport.Document.Dictionary, ref picSize);
            measureText(context, width, height, ref valSize, TextAngle, LineSpacing);

            var bounds = Utils.ZeroSize;
            switch (alignment)
            {
                case PictureAlignEnum.LeftTop:
                case PictureAlignEnum.RightTop:
                case PictureAlignEnum.LeftBottom:
                case PictureAlignEnum.RightBottom:
                case PictureAlignEnum.LeftMiddle:
                case PictureAlignEnum.RightMiddle:
                    bounds.Width = picSize.Width + valSize.Width + checkSpacing;
                    bounds.Height = Math.Max(picSize.Height, valSize.Height);
                    break;
                case PictureAlignEnum.CenterTop:
                case PictureAlignEnum.CenterBottom:
                    bounds.Width = Math.Max(picSize.Width, valSize.Width);
                    bounds.Height = picSize.Height + valSize.Height + checkSpacing;
                    break;
                case PictureAlignEnum.CenterMiddle:
                    bounds.Width = Math.Max(picSize.Width, valSize.Width);
                    bounds.Height = Math.Max(picSize.Height, valSize.Height);
                    break;
            }

            newWidth = width ?? bounds.Width;
            newHeight = height ?? bounds.Height;
        }

        /// <summary>
        /// Lays out one string in the measurement context's text layout. Limits arrive in twips and
        /// are converted to pixels for the layout, and the measured pixel size is converted back to
        /// twips. A dimension that was given is returned as given rather than measured.
        /// </summary>
        private void measureText(IC1TextMeasurementContext context, string str, FontHolder font, double? width, double? height, ref Size size, float angle, double lineSpacing)
        {
            var layout = context.TextLayout;
            // The layout object belongs to the context and is reused, so it is cleared and every
            // setting is assigned before text is added.
            layout.Clear();
            layout.MaxWidth = width == null ? null : (double?)context.ToPixelsX(width.Value, UnitTypeEnum.Twip);
            layout.MaxHeight = height == null ? null : (double?)context.ToPixelsY(height.Value, UnitTypeEnum.Twip);
            layout.GdiCompatible = false;
            layout.WordWrap = WordWrap;
            layout.RightToLeft = ActualRightToLeft;
            layout.NewParagraph = true;
            layout.JustifyLastLine = false;
            layout.LinesAlign = AlignVertEnum.Top;
            // LineSpacing is a percentage, so 100 becomes a factor of 1.0.
            layout.LineSpacing = lineSpacing / 100;
            layout.TextAlign = AlignHorzEnum.Left;
            layout.TextAngle = angle;
            layout.TextIndent = 0;
            layout.WritingMode = WritingMode;
            layout.AddText(str, GetTextFormat(font));
            layout.MeasureAutoSize();

            size.Width = width ?? context.FromPixelsX(layout.Width, UnitTypeEnum.Twip);
            size.Height = height ?? context.FromPixelsY(layout.Height, UnitTypeEnum.Twip);
        }

        /// <summary>
        /// Measures the field's own Text with the field Font, using the caller's angle and spacing.
        /// </summary>
        private void measureText(IC1TextMeasurementContext context, double? width, double? height, ref Size size, float angle, double lineSpacing)
        {
            measureText(context, Text.Value, Font, width, height, ref size, angle, lineSpacing);
        }

        /// <summary>
        /// Symbol styles are measured as text: the glyph from GetSymbol in the check mark font,
        /// unrotated and at 100 percent line spacing.
        /// </summary>
        private void measureImage(IC1TextMeasurementContext context, int checkState, double? width, double? height, ref Size size)
        {
            string str = GetSymbol(checkState);
            measureText(context, str, checkMark.Font, width, height, ref size, 0, 100);
        }

        /// <summary>
        /// Picture styles take the size stored with the resolved picture. When no picture resolves,
        /// for example CustomImage without a PictureHolder for that state, the size is zero unless
        /// a width or height is given. Resolving here also fills the per-state slot and may add the
        /// picture to dict.
        /// </summary>
        private void measurePicture(int checkState, double? width, double? height, Dictionary dict, ref Size size)
        {
            CheckImageInfo sizeHolder = ResolveImage(checkState, dict);
            Size sz = Utils.ZeroSize;
            if (sizeHolder != null)
            {
                sz = sizeHolder.Size;
            }

            size.Width = width ?? sz.Width;
            size.Height = height ?? sz.Height;
        }

        /// <summary>
        /// Creates the picture child, registers its render object and fragment in the container,
        /// and points it at a dictionary image by name.
        /// </summary>
        private PictureElement CreateChkBoxImg(ContainerElement section)
        {
            PictureElement mRet = new PictureElement(this);
            mRet.Image = new RenderImage();
            mRet.Fragment = new RenderImageFragment(mRet.Image);
            section.Render.ChildObjects.Add(mRet.Image);
            section.Fragment.ChildFragments.Add(mRet.Fragment);

            // The mark is never split across pages or columns.
            mRet.SplitRule = SplitBehavior.Never;
            mRet.PageSplitRule = SplitBehavior.Never;

            // The style is built once and reused from the cache. InvalidateLayout and ClearRenderState
            // reset the cache, which forces a rebuild when the alignment changes.
            if (checkStyle.CurrentStyle == null)
            {
                // The image is placed inside its rectangle according to CheckAlign.
                CheckImageAlignStyle styleImg = new CheckImageAlignStyle() { imageAlign = CheckAlign };

                checkStyle.Resolve(styleImg);
            }
            mRet.Image.Style.Parents = checkStyle.CurrentStyle;

            CheckImageInfo img = ResolveImage(CheckState, ParentReport.Document.Dictionary);
            if (img != null)
            {
                // A picture is added only when its name is not yet in the dictionary; a custom
                // image is not added by getCheckMarkPicture itself and may reach this point
                // missing.
                if (ParentReport.Document.Dictionary[img.Name] == null)
                {
                    ParentReport.Document.Dictionary.Add(new DictionaryImage(img.Name, img.Image));
                }
                mRet.Image.ImageName = img.Name;
            }

            // CreateRenderObject replaces these bounds with the arranged picture rectangle after
            // this returns.
            mRet.Bounds = LayoutBounds;
            return mRet;
        }

        /// <summary>
        /// Resolves the picture for a single state and caches it in the ref field, so later calls
        /// return the cached value without loading again. The cache is cleared by ClearRenderState and
        /// by the Clear*Image methods. With CustomImage and no holder, or with a symbol style, the
        /// result stays null and is not cached, so the lookup runs again next time.
        /// </summary>
        private CheckImageInfo getCheckMarkPicture(CheckImageInfo img, PictureHolder customImage, Dictionary dict, ref CheckImageInfo current)
        {
            // Only an empty slot triggers a lookup. A filled slot is returned as is, even if
            // CheckMark.Style has changed since, until a clear empties it.
            if (current == null)
            {
                if (checkMark.Style == CheckMarkStyle.Standard)
                {
                    // Standard pictures are shared static objects. Adding them to dict under their
                    // embedded name lets CreateChkBoxImg refer to them by name; with a null dict
                    // only the slot is filled.
                    current = img;
                    if (dict != null && dict[img.Name] == null)
                        dict.Add(new DictionaryImage(img.Name, img.Image));
                }
                else if (checkMark.Style == CheckMarkStyle.CustomImage && customImage != null)
                {
                    // The holder resolves its image first, so that DictionaryKey and Image are
                    // available; the size is taken in twips.
                    customImage.ResolveImage(ParentReport, dict);
                    current = new CheckImageInfo()
                    {
                        Name = customImage.DictionaryKey,
                        Image = new C1Image(customImage.Image),
                        Size = ReportConverter.GetImageSizeTwips(customImage.Image)
                    };
                }
            }

            return current;
        }

        /// <summary>
        /// Creates the symbol child as a text render value holding the glyph for the current state.
        /// It is styled with the check mark font, the field's fore color and an alignment derived
        /// from CheckAlign.
        /// </summary>
        private TextFieldFragment CreateChkBoxSymbol(ContainerElement section)
        {
            TextFieldFragment mRet = new TextFieldFragment(this);
            mRet.RenderText = new RenderValue();
            mRet.TextFragment = new RenderValueFragment(mRet.RenderText);
            section.Render.ChildObjects.Add(mRet.RenderText);
            section.Fragment.ChildFragments.Add(mRet.TextFragment);

            if (checkStyle.CurrentStyle == null)
            {
                CheckMarkTextStyle styleTxt = new CheckMarkTextStyle() { checkAlign = CheckAlign, foreColor = this.ForeColor, font = this.CheckMark.Font.EffectiveFont };

                // With ParentReport null, Kinsoku initialization is skipped. Embedded font data,
                // when present, is carried into the style.
                ParentReport?.InitializeKinsoku(CheckMark.Font, this.GetText());
                styleTxt.fontData = CheckMark.Font.EmbeddedFont?.Data;

                checkStyle.Resolve(styleTxt);
            }
            mRet.RenderText.Style.Parents = checkStyle.CurrentStyle;

            mRet.SplitRule = SplitBehavior.Never;
            mRet.PageSplitRule = SplitBehavior.Never;

            // For CustomSymbol with no character set for this state the string is empty, so
            // nothing is drawn.
            var str = GetSymbol(CheckState);
            mRet.RenderText.SetValue(null, str, string.Empty);
            return mRet;
        }

        private LayoutElement createImage(ContainerElement section)
        {
            switch (checkMark.Style)
            {
                case CheckMarkStyle.Standard:
                case CheckMarkStyle.CustomImage:
                    return CreateChkBoxImg(section);
                case CheckMarkStyle.CheckBox:
                case CheckMarkStyle.CrossBox:
                case CheckMarkStyle.RadioButton:
                case CheckMarkStyle.CustomSymbol:
                    return CreateChkBoxSymbol(section);
            }

            return null;
        }

        /// <summary>
        /// Creates the text child from the field's text settings; its style is cached in textStyle,
        /// separately from the mark style.
        /// </summary>
        private TextFieldFragment CreateText(ContainerElement section)
        {
            TextFieldFragment mRet = new TextFieldFragment(this);
            mRet.RenderText = new RenderValue();
            mRet.TextFragment = new RenderValueFragment(mRet.RenderText);
            section.Render.ChildObjects.Add(mRet.RenderText);
            section.Fragment.ChildFragments.Add(mRet.TextFragment);

            if (textStyle.CurrentStyle == null)
            {
                var styleTxt = new TextFieldStyle()
                {
                    align = this.Align,
                    foreColor = this.ForeColor,
                    font = this.Font.EffectiveFont,
                };

                ParentReport?.InitializeKinsoku(Font, this.GetText());
                styleTxt.fontData = this.Font.EmbeddedFont?.Data;
                styleTxt.textAngle = TextAngle;
                styleTxt.lineSpacing = LineSpacing;
                styleTxt.wordWrap = WordWrap;
                styleTxt.writingMode = WritingMode;
                styleTxt.textFitMode = TextFitMode;

                textStyle.Resolve(styleTxt);
            }
            mRet.RenderText.Style.Parents = textStyle.CurrentStyle;

            mRet.SplitRule = SplitBehavior.Never;
            mRet.PageSplitRule = SplitBehavior.Never;
            // The text is taken from Text.Value at the moment the child is created.
            mRet.RenderText.SetValue(null, Text.Value, string.Empty);
            return mRet;
        }

        /// <summary>
        /// Maps a state to the glyph for the symbol styles. CheckBox and CrossBox show one glyph
        /// when checked and a shared glyph for both unchecked and indeterminate, and RadioButton
        /// treats indeterminate as unchecked. CustomSymbol uses the character set for the state,
        /// where '\0' means no symbol. Picture styles fall through and get an empty string.
        /// </summary>
        internal string GetSymbol(int checkState)
        {
            string str = string.Empty;

            switch (checkMark.Style)
            {
                case CheckMarkStyle.CheckBox:
                    str = checkState == CheckedValue ? SymChkBoxChecked : SymCheckBoxNone;
                    break;
                case CheckMarkStyle.CrossBox:
                    str = checkState == CheckedValue ? SymChkBoxUnChecked : SymCheckBoxNone;
                    break;
                case CheckMarkStyle.RadioButton:
                    str = checkState == CheckedValue ? SymRadioButtonChecked : SymRadioButtonUnchecked;
                    break;
                case CheckMarkStyle.CustomSymbol:
                    char value = '\0';
                    if (checkState == IndeterminateValue)
                    {
                        value = checkMark.IndeterminateSymbol;
                    }
                    else if (checkState == UncheckedValue)
                    {
                        value = checkMark.UncheckedSymbol;
                    }
                    else if (checkState == CheckedValue)
                    {
                        value = checkMark.CheckedSymbol;
                    }

                    if (value != '\0')
                    {
                        str = value.ToString();
                    }

                    break;
            }

            return str;
        }

        internal void MeasureCheckMark(IC1TextMeasurementContext context, int checkState, double? width, double? height, Dictionary dict, ref Size size)
        {
            // The size is reset first, so a style outside both groups yields zero size.
            size = Utils.ZeroSize;

            switch (checkMark.Style)
            {
                case CheckMarkStyle.CheckBox:
                case CheckMarkStyle.CrossBox:
                case CheckMarkStyle.RadioButton:
                case CheckMarkStyle.CustomSymbol:
                    measureImage(context, checkState, width, height, ref size);
                    break;
                case CheckMarkStyle.Standard:
                case CheckMarkStyle.CustomImage:
                    measurePicture(checkState, width, height, dict, ref size);
                    break;
            }
        }

        /// <summary>
        /// Returns the cached or newly resolved picture for a state; a state code other than the
        /// three defined ones returns null. A custom image is used only when it is a PictureHolder;
        /// otherwise the cast gives null and CustomImage yields no picture.
        /// </summary>
        internal CheckImageInfo ResolveImage(int checkState, Dictionary dict)
        {
            switch (checkState)
            {
                case CheckedValue:
                    return getCheckMarkPicture(imgChkBoxChecked, checkMark.CheckedImage as PictureHolder, dict, ref checkedImage);
                case UncheckedValue:
                    return getCheckMarkPicture(imgChkBoxUnChecked, checkMark.UncheckedImage as PictureHolder, dict, ref uncheckedImage);
                case IndeterminateValue:
                    return getCheckMarkPicture(imgChkBoxIndeterminate, checkMark.IndeterminateImage as PictureHolder, dict, ref indeterminateImage);
            }

            return null;
        }

        /// <summary>
        /// Fresh style caches are created under the document's style children, and rendering then
        /// fills them. Requires ParentReport and its Document.
        /// </summary>
        internal override void ResetRuntimeState()
        {
            base.ResetRuntimeState();
            checkStyle = new StyleCache(ParentReport.Document.Style.Children);
            textStyle = new StyleCache(ParentReport.Document.Style.Children);
        }

        /// <summary>
        /// Drops the style caches and the per-state pictures, reloads the check mark images and
        /// resets script evaluation. The next run therefore evaluates Value and Text again and
        /// rebuilds every style and picture. The style caches stay null until ResetRuntimeState
        /// runs again.
        /// </summary>
        internal override void ClearRenderState()
        {
            base.ClearRenderState();

            checkStyle = null;
            textStyle = null;

            checkMark.LoadImages();

            checkedImage = null;
            uncheckedImage = null;
            indeterminateImage = null;

            scriptText.ResetEvaluation();
            scriptValue.ResetEvaluation();
        }

        internal override void InvalidateLayout()
        {
            base.InvalidateLayout();
            // RefreshCheckStyle tolerates a null cache for the same reason.
            RefreshCheckStyle();
            // textStyle is null before ResetRuntimeState runs and again after ClearRenderState, so it is
            // checked before the reset.
            if (textStyle != null)
            {
                textStyle.Reset();
            }
        }

        /// <summary>
        /// Empties one state's picture slot, so the next ResolveImage for that state resolves it
        /// again.
        /// </summary>
        internal void ClearCheckedImage()
        {
            checkedImage = null;
        }

        internal void ClearUncheckedImage()
        {
            uncheckedImage = null;
        }

        internal void ClearIndeterminateImage()
        {
            indeterminateImage = null;
        }

        /// <summary>
        /// Empties the mark style cache if it exists, so the next creation call resolves the mark
        /// style again.
        /// </summary>
        internal void RefreshCheckStyle()
        {
            if (checkStyle != null)
            {
                checkStyle.Reset();
            }
        }

        /// <summary>
        /// Runs once before the type is first used and loads the three pictures shared by all
        /// fields. An exception thrown while loading surfaces as a TypeInitializationException.
        /// </summary>
        static CheckBoxField()
        {
            imgChkBoxChecked = createPicture(ChkBoxImg_Checked);
            imgChkBoxUnChecked = createPicture(ChkBoxImg_Unchecked);
            imgChkBoxIndeterminate = createPicture(ChkBoxImg_Indeterminate);
        }

        /// <summary>
        /// The field is kept whole horizontally as well as vertically.
        /// </summary>
        internal override SplitBehavior GetHorizontalSplit()
        {
            return SplitBehavior.Never;
        }

        internal override SplitBehavior GetVerticalSplit()
        {
            return SplitBehavior.Never;
        }

        /// <summary>
        /// Builds the container style from the background, border, margins and right-to-left
        /// setting, and resolves it into the StyleSheets cache.
        /// </summary>
        private void CreateStyleSec()
        {
            FieldBase.FieldBaseStyle styleSec = new FieldBase.FieldBaseStyle()
            {
                Background = this.Background,
                Border = this.Border,
                MarginLeft = this.MarginLeft,
                MarginTop = this.MarginTop,
                MarginRight = this.MarginRight,
                MarginBottom = this.MarginBottom,
                ActualRightToLeft = this.ActualRightToLeft
            };

            StyleSheets.Resolve(styleSec);
        }

        /// <summary>
        /// Builds the render tree for one field: a container area holding a text child and a mark
        /// child, none of them split. The mark is measured at natural size, the content area is
        /// derived from the layout bounds less the borders and margins, and ArrangeCheckMark
        /// divides that area between the two children.
        /// </summary>
        internal override FieldElement CreateRenderObject(SubSectionFragment renderReport)
        {
            ContainerElement mRet = new ContainerElement(this);
            mRet.Render = new RenderArea();
            mRet.Fragment = new RenderAreaFragment(mRet.Render);
            renderReport.Render.ChildObjects.Add(mRet.Render);
            renderReport.Fragment.ChildFragments.Add(mRet.Fragment);

            mRet.SplitRule = SplitBehavior.Never;
            mRet.PageSplitRule = SplitBehavior.Never;

            // The container style is built only when its cache is empty, so repeated renders reuse
            // it.
            if (StyleSheets.CurrentStyle == null)
            {
                CreateStyleSec();
            }

            mRet.Render.Style.Parents = StyleSheets.CurrentStyle;

            mRet.Bounds = LayoutBounds;

            Size measureSz = Utils.ZeroSize;
            // Null width and height give the mark's natural size; ArrangeCheckMark clamps it to
            // the content area.
            MeasureCheckMark(ParentReport.TextMeasurement, CheckState, null, null, ParentReport.Document.Dictionary, ref measureSz);

            Rect picRect = new Rect();
            Rect txtRect = new Rect();
            var content = LayoutBounds;
            // For each side, Inflate receives minus half that side's border width minus its
            // margin.
            Extensions.Inflate(ref content, -Border.Left.ActualWidth / 2 - MarginLeft, -Border.Top.ActualWidth / 2 - MarginTop,
                -Border.Right.ActualWidth / 2 - MarginRight, -Border.Bottom.ActualWidth / 2 - MarginBottom);
            // The arrangement rectangle starts at the origin, so the child bounds are relative to
            // the container, not to LayoutBounds.
            ArrangeCheckMark(measureSz, new Rect(0, 0, content.Width, content.Height),
                checkSpacing, ref picRect, ref txtRect);


            // The text child is added before the mark child; each receives the rectangle computed
            // above.
            var renderValFragment = CreateText(mRet);
            renderValFragment.Bounds = txtRect;
            mRet.Children.Add(renderValFragment);
            var img = createImage(mRet);
            img.Bounds = picRect;
            mRet.Children.Add(img);
            return mRet;
        }

        /// <summary>
        /// Rebuilds only the container style, and only when its cache was emptied; the children are
        /// left as they are.
        /// </summary>
        internal override void UpdateRenderObject(FieldElement renderSection)
        {
            if (StyleSheets.CurrentStyle == null)
            {
                CreateStyleSec();
                renderSection.Render.Style.Parents = StyleSheets.CurrentStyle;
            }
        }

        /// <summary>
        /// Drops evaluated script values and unloads the check mark images; ClearRenderState loads
        /// them again.
        /// </summary>
        internal override void ReleaseResources()
        {
            base.ReleaseResources();
            scriptText.InvalidateValue();
            scriptValue.InvalidateValue();
            checkMark.UnloadImages();
        }

        /// <summary>
        /// The width is fixed and the height is measured. MeasureWidth does the reverse, and
        /// MeasureContent measures both freely.
        /// </summary>
        internal override double MeasureHeight(double width)
        {
            double newWidth;
            double newHeight;
            MeasureContent(width, null, out newWidth, out newHeight);
            return newHeight;
        }

        internal override double MeasureWidth(double height)
        {
            double newWidth;
            double newHeight;
            MeasureContent(null, height, out newWidth, out newHeight);
            return newWidth;
        }

        internal override void MeasureContent(out double width, out double height)
        {
            MeasureContent(null, null, out width, out height);
        }

        /// <summary>
        /// Splits the content rectangle into picture and text rectangles. The picture size is first
        /// clamped to the content size, and in right-to-left mode left and right placements swap
        /// while center placements stay. The text gets the space left after the picture and
        /// textOffset. Example at LeftMiddle with content 2000x300, a 200x200 picture and offset
        /// 36: picRect is (0,0,200,300) and txtRect is (236,0,1764,300).
        /// </summary>
        internal void ArrangeCheckMark(Size pictureSize, Rect contentRect, double textOffset, ref Rect picRect, ref Rect txtRect)
        {
            pictureSize = new Size(Math.Min(pictureSize.Width, contentRect.Width), Math.Min(pictureSize.Height, contentRect.Height));
            picRect = Utils.ZeroRect;
            txtRect = Utils.ZeroRect;

            var checkAlign = alignment;
            if (ActualRightToLeft)
            {
                // convert to mirror alignment
                switch (checkAlign)
                {
                    case PictureAlignEnum.LeftTop:
                        checkAlign = PictureAlignEnum.RightTop;
                        break;
                    case PictureAlignEnum.LeftBottom:
                        checkAlign = PictureAlignEnum.RightBottom;
                        break;
                    case PictureAlignEnum.LeftMiddle:
                        checkAlign = PictureAlignEnum.RightMiddle;
                        break;
                    case PictureAlignEnum.RightTop:
                        checkAlign = PictureAlignEnum.LeftTop;
                        break;
                    case PictureAlignEnum.RightBottom:
                        checkAlign = PictureAlignEnum.LeftBottom;
                        break;
                    case PictureAlignEnum.RightMiddle:
                        checkAlign = PictureAlignEnum.LeftMiddle;
                        break;
                }
            }

            double w = 0.0;
            double h = 0.0;
            switch (checkAlign)
            {
                case PictureAlignEnum.LeftTop:
                case PictureAlignEnum.LeftBottom:
                case PictureAlignEnum.LeftMiddle:
                    // The picture spans the full content height; its vertical position within that
                    // is left to the image alignment style.
                    picRect.X = contentRect.X;
                    picRect.Y = contentRect.Y;
                    picRect.Width = pictureSize.Width;
                    picRect.Height = contentRect.Height;
                    txtRect.X = contentRect.X + pictureSize.Width + textOffset;
                    txtRect.Y = contentRect.Y;
                    w = contentRect.Width - pictureSize.Width - textOffset;
                    h = contentRect.Height;
                    break;
                case PictureAlignEnum.CenterTop:
                    picRect.X = contentRect.X;
                    picRect.Y = contentRect.Y;
                    picRect.Width = contentRect.Width;
                    picRect.Height = pictureSize.Height;
                    txtRect.X = contentRect.X;
                    txtRect.Y = contentRect.Y + pictureSize.Height + textOffset;
                    w = contentRect.Width;
                    h = contentRect.Height - pictureSize.Height - textOffset;
                    break;
                case PictureAlignEnum.CenterMiddle:
                    picRect = txtRect = contentRect;
                    break;
                // The picture sits at the bottom and the text starts at the top, its height
                // leaving room for the picture and the gap.
                case PictureAlignEnum.CenterBottom:
                    picRect.X = contentRect.X;
                    picRect.Y = contentRect.Bottom - pictureSize.Height;
                    picRect.Width = contentRect.Width;
                    picRect.Height = pictureSize.Height;
                    txtRect.X = contentRect.X;
                    txtRect.Y = contentRect.Y;
                    w = contentRect.Width;
                    h = contentRect.Height - pictureSize.Height - textOffset;
                    break;
                // Right placements put the picture against the right edge and start the text at
                // the left edge.
                case PictureAlignEnum.RightTop:
                case PictureAlignEnum.RightBottom:
                case PictureAlignEnum.RightMiddle:
                    picRect.X = contentRect.Right - pictureSize.Width;
                    picRect.Y = contentRect.Y;
                    picRect.Width = pictureSize.Width;
                    picRect.Height = contentRect.Height;
                    txtRect.X = contentRect.X;
                    txtRect.Y = contentRect.Y;
                    w = contentRect.Width - pictureSize.Width - textOffset;
                    h = contentRect.Height;
                    break;
            }

            // Widths and heights below zero become zero. Example: content 150 wide with a 200-wide
            // picture at LeftMiddle clamps the picture to 150, so w is 150 - 150 - 36 = -36 and
            // the text width becomes 0.
            txtRect.Width = w < 0 ? 0 : w;
            txtRect.Height = h < 0 ? 0 : h;
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Returns the text content.
        /// </summary>
        /// <returns></returns>
        public override string GetText()
        {
            return scriptText?.ValueAsString;
        }

        /// <summary>
        /// Assign properties from another object.
        /// </summary>
        /// <param name="source">An object to assign properties from.</param>
        /// <param name="assignName">Indicates whether the name of the report item should also be copied.</param>
        public override void AssignFrom(ReportObject source, bool assignName)
        {
            base.AssignFrom(source, assignName);

            // Base properties are always copied; the checkbox ones only when source is a
            // CheckBoxField. They are written to the fields directly, so no change notification or
            // layout invalidation runs for them.
            CheckBoxField checkbox = source as CheckBoxField;
            if (checkbox == null)
            {
                return;
            }

            scriptValue.AssignFrom(checkbox.scriptValue);
            threeState = checkbox.threeState;
            scriptText.AssignFrom(checkbox.scriptText);
            checkMark.AssignFrom(checkbox.checkMark);
            alignment = checkbox.alignment;
        }
        #endregion

        #region Private class

        /// <summary>
        /// Registers how each checkbox property is written and read. Value, Text and CheckMark are
        /// written only when their ShouldSerialize check passes. Readers fill the existing objects
        /// or set fields directly, bypassing the property setters.
        /// </summary>
        private class PropsTable2 : TextFieldBase.PropsTable<CheckBoxField>
        {
            #region Fields

            private const string PropValue = "Value";

            private const string PropThreeState = "ThreeState";

            private const string PropText = "Text";

            private const string PropCheckMark = "CheckMark";

            private const string PropCheckAlign = "CheckAlign";

            #endregion

            #region Constructors

            public PropsTable2()
            {
                RegisterProp(PropValue,
                    (writer, field) =>
                    {
                        if (field.ShouldSerializeValue())
                        {
                            writer.WriteObject(PropValue, field.scriptValue, false, false);
                        }
                    },
                    (reader, field) => reader.ReadObject(field.scriptValue, null));

                RegisterProp(PropText,
                    (writer, field) =>
                    {
                        if (field.ShouldSerializeText())
                        {
                            writer.WriteObject(PropText, field.scriptText, false, false);
                        }
                    },
                    (reader, field) => reader.ReadObject(field.scriptText, null));

                // The third argument of WriteBool and of WriteEnum matches the property's default,
                // false and LeftMiddle.
                RegisterProp(PropThreeState,
                    (writer, field) => writer.WriteBool(PropThreeState, field.threeState, false),
                    (reader, field) => field.threeState = reader.ReadBool());

                RegisterProp(PropCheckMark,
                    (writer, field) =>
                    {
                        if (field.checkMark.ShouldSerialize())
                        {
                            writer.WriteObject(PropCheckMark, field.checkMark, false, false);
                        }
                    },
                    (reader, field) => reader.ReadObject(field.checkMark, null));

                RegisterProp(PropCheckAlign,
                    (writer, field) => writer.WriteEnum<PictureAlignEnum>(PropCheckAlign, field.alignment, PictureAlignEnum.LeftMiddle),
                    (reader, field) => field.alignment = reader.ReadEnum<PictureAlignEnum>());
            }
            #endregion
        }

        /// <summary>
        /// Style applier for the text child. The field alignment is split into horizontal and
        /// vertical text alignment, and angle, spacing, wrap, writing mode, fit mode, color and
        /// font are copied into the style.
        /// </summary>
        private class TextFieldStyle : StyleApplier
        {
            public FieldAlignEnum align;
            public float textAngle;
            public double lineSpacing;
            public bool wordWrap;
            public WritingMode writingMode;
            public TextFitMode textFitMode;
            public Color foreColor;
            public byte[] fontData;
            public C1.WPF.Document.Util.Font font;

            public override void Apply(C1.WPF.Document.Style style)
            {
                AlignHorzEnum horzAlign;
                AlignVertEnum vertAlign;
                ReportConverter.SplitFieldAlign(align, null, out horzAlign, out vertAlign);
                style.TextAlignHorz = horzAlign;
                style.TextAlignVert = vertAlign;
                style.TextAngle = textAngle;
                style.LineSpacing = (float)lineSpacing;
                style.WordWrap = wordWrap;
                style.WritingMode = writingMode;
                style.TextFitMode = textFitMode;
                style.ForeColor = foreColor;
                StyleApplier.ApplyFont(font, style, fontData);
            }

            public override bool Equals(object obj)
            {
                TextFieldStyle other = obj as TextFieldStyle;
                if (other == null)
                {
                    return false;
                }
                else
                {
                    return base.Equals(obj) &&
                           align == other.align &&
                           textAngle == other.textAngle &&
                           lineSpacing == other.lineSpacing &&
                           wordWrap == other.wordWrap &&
                           writingMode == other.writingMode &&
                           textFitMode == other.textFitMode &&
                           C1Colors.AreColorsEqual(foreColor, other.foreColor) &&
                           font.Equals(other.font);
                }
            }

            /// <summary>
            /// Combines a subset of the fields that Equals compares, so equal appliers hash alike.
            /// textAngle and lineSpacing are truncated to int, so 1.2 and 1.8 hash the same while
            /// Equals still tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)align ^ (int)textAngle ^ (int)lineSpacing
                    ^ (wordWrap ? 1 : 0) ^ (int)writingMode ^ (int)textFitMode
                    ^ C1Colors.ToArgb(foreColor) ^ font.GetHashCode();
            }

        }

        /// <summary>
        /// Style applier for the symbol child: CheckAlign is mapped to a horizontal and a vertical
        /// text alignment, for example RightMiddle becomes Right and Center. Values not listed keep
        /// Left and Top.
        /// </summary>
        private class CheckMarkTextStyle : StyleApplier
        {
            public PictureAlignEnum checkAlign;
            public Color foreColor;
            public byte[] fontData;
            public C1.WPF.Document.Util.Font font;

            public override void Apply(C1.WPF.Document.Style style)
            {
                AlignHorzEnum horzAlign = AlignHorzEnum.Left;
                AlignVertEnum vertAlign = AlignVertEnum.Top;
                switch (checkAlign)
                {
                    case PictureAlignEnum.CenterBottom:
                        horzAlign = AlignHorzEnum.Center;
                        vertAlign = AlignVertEnum.Bottom;
                        break;
                    case PictureAlignEnum.CenterMiddle:
                        horzAlign = AlignHorzEnum.Center;
                        vertAlign = AlignVertEnum.Center;
                        break;
                    case PictureAlignEnum.CenterTop:
                        horzAlign = AlignHorzEnum.Center;
                        vertAlign = AlignVertEnum.Top;
                        break;
                    case PictureAlignEnum.LeftBottom:
                        horzAlign = AlignHorzEnum.Left;
                        vertAlign = AlignVertEnum.Bottom;
                        break;
                    case PictureAlignEnum.LeftMiddle:
                        horzAlign = AlignHorzEnum.Left;
                        vertAlign = AlignVertEnum.Center;
                        break;
                    case PictureAlignEnum.LeftTop:
                        horzAlign = AlignHorzEnum.Left;
                        vertAlign = AlignVertEnum.Top;
                        break;
                    case PictureAlignEnum.RightBottom:
                        horzAlign = AlignHorzEnum.Right;
                        vertAlign = AlignVertEnum.Bottom;
                        break;
                    case PictureAlignEnum.RightMiddle:
                        horzAlign = AlignHorzEnum.Right;
                        vertAlign = AlignVertEnum.Center;
                        break;
                    case PictureAlignEnum.RightTop:
                        horzAlign = AlignHorzEnum.Right;
                        vertAlign = AlignVertEnum.Top;
                        break;
                }
                style.TextAlignHorz = horzAlign;
                style.TextAlignVert = vertAlign;

                style.ForeColor = foreColor;
                StyleApplier.ApplyFont(font, style, fontData);
            }

            public override bool Equals(object obj)
            {
                CheckMarkTextStyle other = obj as CheckMarkTextStyle;
                if (other == null)
                {
                    return false;
                }
                else
                {
                    return base.Equals(obj) &&
                           checkAlign == other.checkAlign &&
                           C1Colors.AreColorsEqual(foreColor, other.foreColor) &&
                           font.Equals(other.font);
                }
            }

            public override int GetHashCode()
            {
                return (int)checkAlign ^ C1Colors.ToArgb(foreColor) ^ font.GetHashCode();
            }
        }

        /// <summary>
        /// Image style for the picture child: the picture is clipped, not scaled, and placed in its
        /// rectangle by the stored alignment.
        /// </summary>
        private class CheckImageAlignStyle : StyleApplier
        {
            public PictureAlignEnum imageAlign;

            public override void Apply(C1.WPF.Document.Style style)
            {
                ImageAlign imgAlign = ReportConverter.CreateImageAlign(PictureScaleEnum.Clip, imageAlign);
                style.ImageAlign = imgAlign;
            }

            public override bool Equals(object obj)
            {
                CheckImageAlignStyle other = obj as CheckImageAlignStyle;
                if (other == null)
                {
                    return false;
                }
                else
                {
                    return base.Equals(obj) &&
                           imageAlign == other.imageAlign;
                }
            }

            public override int GetHashCode()
            {
                return (int)imageAlign;
            }
        }

        /// <summary>
        /// Holder for a check mark picture: the image, its size in twips, and the name used as its
        /// document dictionary key.
        /// </summary>
        internal class CheckImageInfo
        {
            private Size size;

            private string name;

            private C1Image image;

            public Size Size
            {
                get
                {
                    return size;
                }

                set
                {
                    size = value;
                }
            }

            public string Name
            {
                get
                {
                    return name;
                }

                set
                {
                    name = value;
                }
            }

            public C1Image Image
            {
                get
                {
                    return image;
                }

                set
                {
                    image = value;
                }
            }
        }

        #endregion
    }
}
