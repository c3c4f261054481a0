/*
 * Holds the check mark settings of a CheckBoxField owner: a style, plus one symbol and one image
 * for each of the checked, unchecked and indeterminate states, and a font for the symbols.
 * Property setters return early on an unchanged value. Otherwise they update the field, ask the
 * owner to clear or refresh what depends on it, and then notify the owner through
 * OnPropertyChanged. ShouldSerialize and Reset compare against and restore the same defaults
 * declared in the constants. Serialization goes through one static CheckMarkPropsTable, and
 * AssignFrom copies another instance's state without notifying the owner.
 */
using System.ComponentModel;
using System.Drawing;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    public partial class CheckMark : IC1Serializable
    {
        /// <summary>
        /// These defaults are shared by the DefaultValue attributes below and by the writers in
        /// CheckMarkPropsTable, so both agree on what counts as unchanged.
        /// </summary>
        const CheckMarkStyle DefaultStyle = CheckMarkStyle.CheckBox;
        const char DefaultCheckedSymbol = '\0';
        const char DefaultUncheckedSymbol = '\0';
        const char DefaultIndeterminateSymbol = '\0';

        /// <summary>
        /// The owner receives every change notification and is asked by setters to clear images or
        /// refresh its check style; it also supplies ParentReport for resolving image base paths.
        /// </summary>
        CheckBoxField _owner;
        CheckMarkStyle _style = DefaultStyle;
        char _chkSymbol, _unchkSymbol, _indeterminateSymbol;
        PictureHolder _chkImg, _unchkImg, _indeterminateImg;


        /// <summary>
        /// Created in the constructor and never reassigned; Reset, the Font setter and AssignFrom
        /// all change this instance in place, so it is never null.
        /// </summary>
        CheckMarkFont _font;


        internal CheckMark(CheckBoxField owner)
        {
            _owner = owner;
            _font = new CheckMarkFont();
        }


        /// <summary>
        /// Returns true when any setting differs from its default; for example, style CheckBox with
        /// all three symbols '\0' and no images still returns true if _font.ShouldSerialize() is
        /// true. A null image counts as default, and a non-null one counts only if its own
        /// ShouldSerialize returns true.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return _style != CheckMarkStyle.CheckBox ||
                _chkSymbol != '\0' || _unchkSymbol != '\0' || _indeterminateSymbol != '\0' ||
                ShouldSerializeCheckedImage() || ShouldSerializeUncheckedImage() || ShouldSerializeIndeterminateImage() ||
                _font.ShouldSerialize();
        }


        /// <summary>
        /// Restores every field to the defaults that ShouldSerialize checks, assigning directly
        /// without notifying the owner or calling its clear methods; all three images become null.
        /// </summary>
        internal void Reset()
        {
            _style = CheckMarkStyle.CheckBox;
            _chkSymbol = '\0';
            _unchkSymbol = '\0';
            _indeterminateSymbol = '\0';
            ResetCheckedImage();
            ResetUncheckedImage();
            ResetIndeterminateImage();
            _font.Reset();
        }


        private bool ShouldSerializeCheckedImage()
        {
            return _chkImg != null && _chkImg.ShouldSerialize();
        }


        private void ResetCheckedImage()
        {
            _chkImg = null;
        }


        private bool ShouldSerializeUncheckedImage()
        {
            return _unchkImg != null && _unchkImg.ShouldSerialize();
        }


        private void ResetUncheckedImage()
        {
            _unchkImg = null;
        }


        private bool ShouldSerializeIndeterminateImage()
        {
            return _indeterminateImg != null && _indeterminateImg.ShouldSerialize();
        }


        private void ResetIndeterminateImage()
        {
            _indeterminateImg = null;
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
        /// Static, so every CheckMark serializes through this one table; its registered delegates
        /// receive the instance as a parameter rather than capturing it.
        /// </summary>
        static readonly CheckMarkPropsTable _defaultPropsTable = new CheckMarkPropsTable();


        internal C1.WPF.Document.Serialization.IC1PropsTable GetPropsTable()
        {
            return _defaultPropsTable;
        }


        /// <summary>
        /// Serialize and Deserialize both delegate to the shared table, which writes or reads each
        /// registered property of this instance.
        /// </summary>
        void IC1Serializable.Serialize(C1.WPF.Document.Serialization.C1WriterBase writer)
        {
            GetPropsTable().Serialize(writer, this);
        }


        void IC1Serializable.Deserialize(C1.WPF.Document.Serialization.C1ReaderBase reader)
        {
            GetPropsTable().Deserialize(reader, this);
        }


        void IC1Serializable.ReadProp(C1.WPF.Document.Serialization.C1ReaderBase reader)
        {
        }


        /// <summary>
        /// Specifies style of a check mark drawn for <see cref="CheckBoxField"/>.
        /// Default value is <see cref="CheckMarkStyle.CheckBox"/>.
        /// </summary>
        [DefaultValue(CheckMark.DefaultStyle)]
        public CheckMarkStyle Style
        {
            get { return _style; }
            set
            {
                // A style change runs all three owner clear calls, whereas each image setter
                // clears only the owner image for its own state.
                if (_style == value)
                    return;
                _style = value;
                _owner.ClearCheckedImage();
                _owner.ClearUncheckedImage();
                _owner.ClearIndeterminateImage();
                OnPropertyChanged("Style");
            }
        }


        /// <summary>
        /// Specifies symbol to draw in checked state for <see cref="CheckBoxField"/>.
        /// </summary>
        [DefaultValue(CheckMark.DefaultCheckedSymbol)]
        public char CheckedSymbol
        {
            get { return _chkSymbol; }
            set
            {
                if (_chkSymbol == value)
                    return;
                _chkSymbol = value;
                OnPropertyChanged("CheckedSymbol");
            }
        }


        /// <summary>
        /// Specifies symbol to draw in unchecked state for <see cref="CheckBoxField"/>.
        /// </summary>
        [DefaultValue(CheckMark.DefaultUncheckedSymbol)]
        public char UncheckedSymbol
        {
            get { return _unchkSymbol; }
            set
            {
                if (_unchkSymbol == value)
                    return;
                _unchkSymbol = value;
                OnPropertyChanged("UncheckedSymbol");
            }
        }


        /// <summary>
        /// Specifies symbol to draw in indeterminate state for <see cref="CheckBoxField"/>.
        /// </summary>
        [DefaultValue(CheckMark.DefaultIndeterminateSymbol)]
        public char IndeterminateSymbol
        {
            get { return _indeterminateSymbol; }
            set
            {
                if (_indeterminateSymbol == value)
                    return;
                _indeterminateSymbol = value;
                OnPropertyChanged("IndeterminateSymbol");
            }
        }


        /// <summary>
        /// Specifies image to draw in checked state for <see cref="CheckBoxField"/>.
        /// </summary>
        public object CheckedImage
        {
            get { return _chkImg; }
            set
            {
                // AreValuesEqual compares the current holder with the raw incoming value, so
                // assigning an equal value creates no new holder and sends no notification.
                if (PictureHolder.AreValuesEqual(_chkImg, value))
                    return;
                // The base path comes from the owner's parent report at the moment of assignment.
                _chkImg = PictureHolder.FromObject(value, C1FlexReport.GetActualBasePath(_owner.ParentReport));
                _owner.ClearCheckedImage();
                OnPropertyChanged("CheckedImage");
            }
        }


        /// <summary>
        /// Specifies image to draw in unchecked state.
        /// </summary>
        public object UncheckedImage
        {
            get { return _unchkImg; }
            set
            {
                if (PictureHolder.AreValuesEqual(_unchkImg, value))
                    return;
                _unchkImg = PictureHolder.FromObject(value, C1FlexReport.GetActualBasePath(_owner.ParentReport));
                _owner.ClearUncheckedImage();
                OnPropertyChanged("UncheckedImage");
            }
        }


        /// <summary>
        /// Specifies image to draw in indeterminate state for <see cref="CheckBoxField"/>.
        /// </summary>
        public object IndeterminateImage
        {
            get { return _indeterminateImg; }
            set
            {
                if (PictureHolder.AreValuesEqual(_indeterminateImg, value))
                    return;
                _indeterminateImg = PictureHolder.FromObject(value, C1FlexReport.GetActualBasePath(_owner.ParentReport));
                _owner.ClearIndeterminateImage();
                OnPropertyChanged("IndeterminateImage");
            }
        }


        /// <summary>
        /// Specifies <see cref="FontHolder"/> to draw symbol.
        /// </summary>
        public FontHolder Font
        {
            get { return _font; }
            set
            {
                // When UpdateFrom returns false the setter exits before RefreshCheckStyle and the
                // notification; either way the getter keeps returning the same _font object, not
                // the value that was assigned.
                if (!_font.UpdateFrom(value))
                    return;
                _owner.RefreshCheckStyle();
                OnPropertyChanged("Font");
            }
        }


        /// <summary>
        /// Returns textual representation for debugging.
        /// </summary>
        public override string ToString()
        {
            return "(" + this.GetType().Name + ")";
        }


        /// <summary>
        /// Assigns given instance of <see cref="CheckMark"/> to this instance.
        /// </summary>
        /// <param name="source">
        /// Source of assignment.
        /// </param>
        public void AssignFrom(CheckMark source)
        {
            // Fields are assigned directly, bypassing the setters, so the owner is neither
            // notified nor asked to clear or refresh anything, and the result of UpdateFrom is
            // ignored.
            _style = source._style;
            _chkSymbol = source._chkSymbol;
            _unchkSymbol = source._unchkSymbol;
            _indeterminateSymbol = source._indeterminateSymbol;

            PictureHolder.CopyInto(ref _chkImg, source._chkImg);
            PictureHolder.CopyInto(ref _unchkImg, source._unchkImg);
            PictureHolder.CopyInto(ref _indeterminateImg, source._indeterminateImg);

            _font.UpdateFrom(source._font);
        }


        /// <summary>
        /// Each non-null image holder has its dictionary key cleared and null images are skipped;
        /// UnloadImages follows the same pattern with ClearResolvedImage.
        /// </summary>
        internal void LoadImages()
        {
            if (_chkImg != null)
                _chkImg.ClearDictionaryKey();
            if (_unchkImg != null)
                _unchkImg.ClearDictionaryKey();
            if (_indeterminateImg != null)
                _indeterminateImg.ClearDictionaryKey();
        }


        internal void UnloadImages()
        {
            if (_chkImg != null)
                _chkImg.ClearResolvedImage();
            if (_unchkImg != null)
                _unchkImg.ClearResolvedImage();
            if (_indeterminateImg != null)
                _indeterminateImg.ClearResolvedImage();
        }


        /// <summary>
        /// The propertyName argument is not passed on, so the owner learns only that something
        /// changed; overrides still receive the name.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            _owner.OnPropertyChanged();
        }
    }
}
