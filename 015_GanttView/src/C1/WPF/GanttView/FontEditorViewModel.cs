/*
 * Lets a font dialog, opened from the print options dialog, edit a clone of a FontSettings model.
 * OnApply passes the edited clone to the PrintOptionsDataContext of the parent print options
 * window and closes. Underline and Strikethrough forward to the clone and then re-publish its
 * decoration collection through TextDecorations, so bound previews refresh. CanClose, when given
 * PrintOptions content, refuses to close while any color picker or combo box dropdown is open, and
 * closes one such dropdown per attempt.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;

namespace C1.WPF.GanttView
{
    internal class FontEditorViewModel : DialogViewModel
    {
        private FontSettings _font;

        private TextDecorationCollection _dec;

        public FontSettings Font
        {
            get { return _font; }
            set { _font = value; }
        }

        public TextDecorationCollection TextDecorations
        {
            get { return _dec; }
            set
            {
                // Setting null first and raising, then setting the value and raising again, makes
                // bound targets see a change even when the same collection instance is assigned
                // again.
                _dec = null;
                RaisePropertyChanged("TextDecorations");
                _dec = value;
                RaisePropertyChanged("TextDecorations");
            }
        }

        public bool Underline
        {
            get { return _font.Underline; }
            set
            {
                if (_font.Underline != value)
                {
                    _font.Underline = value;
                    // _font.TextDecorations is the same collection that FontSettings.Underline has
                    // just added to or removed from.
                    TextDecorations = _font.TextDecorations;
                    RaisePropertyChanged("Underline");
                }
            }
        }

        public bool Strikethrough
        {
            get { return _font.Strikethrough; }
            set
            {
                if (_font.Strikethrough != value)
                {
                    _font.Strikethrough = value;
                    TextDecorations = _font.TextDecorations;
                    RaisePropertyChanged("Strikethrough");
                }
            }
        }

        public FontEditorViewModel(FontSettings model, C1.WPF.GanttView.C1GanttView owner)
            : base(owner)
        {
            // Edits go to a copy, so the caller's model stays untouched unless OnApply hands the
            // copy on.
            _font = model.Clone();
        }

        public ICollection<FontFamily> SystemFontFamily
        {
            get { return Fonts.SystemFontFamilies; }
        }

        public List<FontStyle> SystemFontStyles
        {
            // A new list is built on each read; the three entries are the standard WPF font
            // styles.
            get { return CreateFontStyles(); }
        }

        public List<FontWeight> SystemFontWeights
        {
            get { return CreateFontWeight(); }
        }

        private List<FontStyle> CreateFontStyles()
        {
            return new List<FontStyle>
            {
                FontStyles.Normal,
                FontStyles.Italic,
                FontStyles.Oblique
            };
        }

        private List<FontWeight> CreateFontWeight()
        {
            return new List<FontWeight>
            {
                FontWeights.Normal,
                FontWeights.Black,
                FontWeights.Bold,
                FontWeights.DemiBold,
                FontWeights.ExtraBlack,
                FontWeights.ExtraBold,
                FontWeights.ExtraLight,
                FontWeights.Heavy,
                FontWeights.Light,
                FontWeights.Medium,
                FontWeights.Regular,
                FontWeights.SemiBold,
                FontWeights.Thin,
                FontWeights.UltraBlack,
                FontWeights.UltraBold,
                FontWeights.UltraLight
            };
        }

        internal override void OnApply(object obj)
        {
            // Expects obj to be the FontEditor control. It climbs to the hosting DialogWindow,
            // whose Owner is the DialogWindow that holds PrintOptions.
            var window = ((obj as C1.WPF.GanttView.FontEditor).GetParentOfType(typeof(DialogWindow)) as DialogWindow);

            var options = (window.Owner as DialogWindow).Content as PrintOptions;

            if (options != null)
            {
                var printContext = options.DataContext as PrintOptionsDataContext;

                if (printContext != null)
                {
                    printContext.UpdateDialogFont(_font);
                }
            }
            // The dialog closes whether or not a print options context was found to receive the
            // font.
            CloseCommand.Execute(obj);
        }

        internal override bool CanClose(System.Windows.Controls.UserControl content)
        {
            var options = content as PrintOptions;
            if (options != null)
            {
                var pickers = options.GetChildren<Extended.C1ColorPicker>().Where(x => x.IsDropDownOpen);

                var cboxs = options.GetChildren<C1ComboBox>().Where(c => c.IsDropDownOpen);

                // Returns on the first open picker, so one click closes one dropdown. Color
                // pickers are handled before combo boxes.
                foreach (var picker in pickers)
                {
                    picker.IsDropDownOpen = false;
                    return false;
                }

                foreach (var cbox in cboxs)
                {
                    cbox.IsDropDownOpen = false;
                    return false;
                }
                return true;
            }

            // Content that is not PrintOptions falls back to the base rule.
            return base.CanClose(content);
        }
    }
}
