/*
 * Mutable font description with defaults of Segoe UI at size 12, normal style and weight, and a
 * black brush. It raises PropertyChanged when size, brush, style, weight, family or either
 * decoration flag is set. Underline and Strikethrough keep a TextDecorationCollection in step by
 * adding or removing two per-instance TextDecoration objects. Clone copies each property through
 * its setter. The copy therefore builds its own decoration collection from the flags, while
 * sharing the source's brush and font family objects.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF.GanttView
{
    internal class FontSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The Underline setter adds and removes this same instance, and its Contains check keeps
        /// the instance in the collection at most once. The strikethrough field below works the
        /// same way.
        /// </summary>
        private TextDecoration _underlineDecoration = new TextDecoration(TextDecorationLocation.Underline, null, 0, 
            TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended);

        private TextDecoration _strikethroughDecoration = new TextDecoration(TextDecorationLocation.Strikethrough, null, 0,
            TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended);

        private bool _underline, _strikethrough;

        private TextDecorationCollection _dec;

        private double _size;

        private Brush _foreground;

        private FontFamily _family;

        private FontStyle _style;

        private FontWeight _weight;

        public FontSettings()
        {
            // Starts empty, which matches both flags starting false.
            _dec = new TextDecorationCollection();

            _family = new FontFamily("Segoe UI");

            _size = 12;

            _style = FontStyles.Normal;

            _weight = FontWeights.Normal ;

            _foreground = new SolidColorBrush(Colors.Black);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void RaisePropertyChanged(string p)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }
            

        public TextDecorationCollection TextDecorations
        {
            get
            {
                return _dec;
            }
            // Replacing the collection does not change the flags or raise PropertyChanged. Later
            // flag changes then edit the new collection.
            set
            {
                _dec = value;
            }
        }

        public double FontSize
        {
            get
            {
                return _size;
            }
            set
            {
                // Notifies only on a real change, so assigning the current size raises nothing.
                if (_size != value)
                {
                    _size = value;

                    RaisePropertyChanged("FontSize");
                }
            }
        }

        public Brush Foreground
        {
            get
            {
                return _foreground;
            }
            set
            {
                // Brush has no value equality here, so a different brush of the same colour still
                // counts as a change.
                if (_foreground != value)
                {
                    _foreground = value;

                    RaisePropertyChanged("Foreground");
                }
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                return _style;
            }
            set
            {
                if (_style != value)
                {
                    _style = value;

                    RaisePropertyChanged("FontStyle");
                }
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                return _weight;
            }
            set
            {
                if (_weight != value)
                {
                    _weight = value;

                    RaisePropertyChanged("FontWeight");
                }
            }
        }

        public FontFamily FontFamily
        {
            get
            {
                return _family;
            }
            set
            {
                // Families are compared by their Source name, so a new FontFamily with the same
                // name is ignored. A null value throws when Source is read.
                if (!_family.Source.Equals(value.Source))
                {
                    _family = value;

                    RaisePropertyChanged("FontFamily");
                }
            }
        }

        public bool Underline
        {
            get
            {
                return _underline;
            }
            set
            {
                // Unlike the other setters, this one raises PropertyChanged even when the value is
                // unchanged.
                _underline = value;

                if (_underline && !_dec.Contains(_underlineDecoration))
                {
                    _dec.Add(_underlineDecoration);
                }
                else if (!_underline && _dec.Contains(_underlineDecoration))
                {
                    _dec.Remove(_underlineDecoration);
                }

                RaisePropertyChanged("Underline");
            }
        }

        public bool Strikethrough
        {
            get
            {
                return _strikethrough;
            }
            set
            {
                _strikethrough = value;

                if (_strikethrough && !_dec.Contains(_strikethroughDecoration))
                {
                    _dec.Add(_strikethroughDecoration);
                }
                else if (!_strikethrough && _dec.Contains(_strikethroughDecoration))
                {
                    _dec.Remove(_strikethroughDecoration);
                }

                RaisePropertyChanged("Strikethrough");
            }
        }

        public string Name
        {
            get
            {
                // For example, size 12 and Segoe UI give "12pt.Segoe UI". The number is formatted
                // with the current culture.
                return FontSize + "pt." + FontFamily.Source;
            }
        }

        public FontSettings Clone()
        {
            // Each initializer runs a setter against the new object's defaults. For example,
            // FontFamily raises only if the source family is not named Segoe UI.
            return new FontSettings
            {
                FontFamily = FontFamily,
                FontSize = FontSize,
                FontStyle = FontStyle,
                FontWeight = FontWeight,
                Underline = Underline,
                Strikethrough = Strikethrough,
                Foreground = Foreground
            };
        }
    }
}
