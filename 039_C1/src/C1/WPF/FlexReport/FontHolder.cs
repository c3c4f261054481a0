/*
 * Holds a font that can be left unset locally and then inherited through a chain of parent
 * holders, ending at Arial 9pt when no holder in the chain has one. Every public property reads
 * through EffectiveFont, which walks that chain. Every setter builds a new Font from the effective
 * font with one attribute changed, stores it locally and raises PropertyChanged, so after any
 * write this holder stops following its parent until Reset clears it. Serialization writes only a
 * locally set font; the two load paths rebuild one from named properties, defaulting those that
 * are absent, and attach embedded font bytes or a matching report-level font.
 */
using System;
using System.ComponentModel;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.Util;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Implements inherited font.
    /// </summary>
    public class FontHolder : INotifyPropertyChanged, IC1Serializable
    {
        const string DefaultFontName = "Arial";
        const float DefaultFontSize = 9;
        /// <summary>
        /// Used as the last fallback by GetDefaultFont; its name and size constants also seed the
        /// defaults in both load methods.
        /// </summary>
        internal static readonly Font DefaultFont = new Font(DefaultFontName, DefaultFontSize);

        /// <summary>
        /// These names are the keys both written by Serialize and matched by the load switches, so
        /// renaming one means stored documents no longer load that property.
        /// </summary>
        private const string nameProp = "Name";
        private const string sizeProp = "Size";
        private const string boldProp = "Bold";
        private const string italicProp = "Italic";
        private const string underlineProp = "Underline";
        private const string strikethroughProp = "Strikethrough";
        private const string charsetProp = "GdiCharSet";
        /// <summary>
        /// Key for embedded font bytes: base64 text in LoadFromNode, raw bytes in Deserialize.
        /// </summary>
        internal const string DataProperty = "Data";

        /// <summary>
        /// Exposed as EmbeddedFont and filled by Deserialize when the report already holds a font
        /// with the same name, bold and italic.
        /// </summary>
        private FontData _data;

        /// <summary>
        /// Next holder searched by EffectiveFont; null ends the chain.
        /// </summary>
        FontHolder _parent;
        /// <summary>
        /// Null means inherit from the parent chain; non-null overrides it.
        /// </summary>
        internal Font CurrentFont;

        internal FontHolder Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        internal FontData EmbeddedFont
        {
            get { return _data; }
            set { _data = value; }
        }

        internal FontHolder(FontHolder parent)
        {
            // CurrentFont stays null, so everything is inherited until a setter or a load assigns
            // a font.
            _parent = parent;
        }

        internal FontHolder(FontHolder parent, Font font)
        {
           _parent = parent;
           CurrentFont = font;
        }

        ////////////////////////////////////////////////////////////////////////

        internal bool ShouldSerialize()
        {
            // Only a locally set font is persisted; inherited values belong to whichever holder up
            // the chain owns them.
            return CurrentFont != null;
        }

        /// <summary>
        /// Resets font.
        /// </summary>
        internal void Reset()
        {
            // Restores inheritance from the parent chain; no PropertyChanged is raised here.
            CurrentFont = null;
        }

        private bool ShouldSerializeName()
        {
            // These ShouldSerializeX methods follow the component-model naming pattern for
            // deciding whether a property is persisted, and all of them defer to the same
            // local-font test.
            return ShouldSerialize();
        }

        private bool ShouldSerializeSize()
        {
            return ShouldSerialize();
        }

        private bool ShouldSerializeBold()
        {
            return ShouldSerialize();
        }

        private bool ShouldSerializeItalic()
        {
            return ShouldSerialize();
        }

        private bool ShouldSerializeUnderline()
        {
            return ShouldSerialize();
        }

        private bool ShouldSerializeStrikethrough()
        {
            return ShouldSerialize();
        }

        private bool ShouldSerializeGdiCharSet()
        {
            return ShouldSerialize();
        }

        private void SetFont(Font font, string propertyName)
        {
            // Passing null through the EffectiveFont setter lands here and also restores
            // inheritance.
            CurrentFont = font;
            OnPropertyChanged(propertyName);
        }

        private FontStyle ApplyFontStyle(Font f, FontStyle style, bool apply)
        {
            // Adds or removes only the given flag and keeps the rest, e.g. Style Bold|Italic with
            // style Bold and apply false gives Italic.
            return apply ? f.Style | style : f.Style & ~style;
        }

        private void SetStyle(ref FontStyle style, FontStyle value, bool use)
        {
            if (use)
                style |= value;
            else
                style &= ~value;
        }

        internal virtual Font GetDefaultFont()
        {
            // Virtual, so a subclass can supply its own fallback; it is consulted only when no
            // holder in the chain has a font.
            return DefaultFont;
        }

        internal bool UpdateFrom(FontHolder src)
        {
            // Copies only src's local font, not its effective one, so a src that inherits clears
            // this holder's font too. The bool tells the caller whether anything changed; no event
            // is raised.
            if (Utils.AreObjectsEqual(CurrentFont, src.CurrentFont))
                return false;

            CurrentFont = src.CurrentFont;
            return true;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////

        // ** event handlers

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // Setters call this after storing the font, so handlers that read the properties
                // see the new values.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Creates a new object that is a copy of current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public FontHolder Clone()
        {
            // The clone shares the parent and the same Font instance; this is harmless for the
            // setters, which always replace the font rather than change it.
            return new FontHolder(_parent, CurrentFont);
        }

        ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Returns a string describing the font.
        /// </summary>
        /// <returns>A <see cref="System.String"/> containing the font name, size and style.</returns>
        public override string ToString()
        {
            // Describes the effective font, so an unset holder reports its parent's or the default
            // font.
            Font f = this.EffectiveFont;
            return string.Format("{0}, {1}pt, {2}", f.Name, f.Size, f.Style);
        }

        ////////////////////////////////////////////////////////////////////////

        internal Font EffectiveFont
        {
            get
            {
                FontHolder fh = this;

                // Stops at the first holder with a font: if this and its parent are unset but the
                // grandparent has Times 12pt, that is returned; if none has one, fh ends as null.
                while (null != fh && null == fh.CurrentFont)
                    fh = fh._parent;

                return null != fh ? fh.CurrentFont : GetDefaultFont();
            }
            // Raises "EffectiveFont" rather than a specific property name.
            set { SetFont(value, "EffectiveFont"); }
        }

        /// <summary>
        /// Font family name property.
        /// </summary>
        public string Name
        {
            get
            {
                return this.EffectiveFont.Name;
            }
            set
            {
                // Starts from the effective font so that renaming an inheriting holder keeps the
                // inherited size, style and charset.
                Font f = this.EffectiveFont;
                SetFont(new Font(value, f.Size, f.Style, f.GdiCharSet), nameProp);
            }
        }

        /// <summary>
        /// Font size property.
        /// </summary>
        [TypeConverter(typeof(SingleConverter))]
        public float Size
        {
            get
            {
                return EffectiveFont.Size;
            }
            set
            {
                // Zero or negative sizes are dropped silently: no font is stored and no event is
                // raised.
                if (value <= 0)
                    return;

                Font f = this.EffectiveFont;
                SetFont(new Font(f.Name, value, f.Style, f.GdiCharSet), sizeProp);
            }
        }

        /// <summary>
        /// Bold font style property.
        /// </summary>
        public bool Bold
        {
            get { return this.EffectiveFont.Bold; }
            set
            {
                Font f = this.EffectiveFont;
                // Rebuilt from f with one style flag toggled, e.g. setting Bold true on an
                // inherited Italic font stores a Bold|Italic font locally.
                SetFont(new Font(f, ApplyFontStyle(f, FontStyle.Bold, value)), boldProp);
            }
        }

        /// <summary>
        /// Italic font style property.
        /// </summary>
        public bool Italic
        {
            get { return this.EffectiveFont.Italic; }
            set
            {
                Font f = this.EffectiveFont;
                SetFont(new Font(f, ApplyFontStyle(f, FontStyle.Italic, value)), italicProp);
            }
        }

        /// <summary>
        /// Underlined font style property.
        /// </summary>
        public bool Underline
        {
            get { return this.EffectiveFont.Underline; }
            set
            {
                Font f = this.EffectiveFont;
                SetFont(new Font(f, ApplyFontStyle(f, FontStyle.Underline, value)), underlineProp);
            }
        }

        /// <summary>
        /// Strikethrough font style property.
        /// </summary>
        public bool Strikethrough
        {
            get { return this.EffectiveFont.Strikeout; }
            set
            {
                Font f = this.EffectiveFont;
                SetFont(new Font(f, ApplyFontStyle(f, FontStyle.Strikeout, value)), strikethroughProp);
            }
        }

        /// <summary>
        /// Gdi character set property.
        /// </summary>
        public byte GdiCharSet
        {
            get { return this.EffectiveFont.GdiCharSet; }
            set
            {
                Font f = EffectiveFont;
                // Keeps name, size and style and swaps only the character set.
                SetFont(new Font(f.Name, f.Size, f.Style, value), charsetProp);
            }
        }
        /// <summary>
        /// Occurs when a property value is changed.
        /// </summary>
        [field: System.NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        ////////////////////////////////////////////////////////////////////////////////////////////////

        // ** Implementation of IC1Serializable
        internal void LoadFromNode(XmlNodeWrapperBase xr)
        {
            // Each variable starts at the value assumed for an absent property; charset 1 matches
            // the default passed when writing it, so an omitted charset round-trips.
            FontStyle style = 0;
            var reader = new C1XmlNodeReader(new global::FontSerializer(), xr);
            string name = DefaultFontName;
            float size = DefaultFontSize;
            byte gdiCharSet = 1;
            byte[] data = null;

            // Unrecognised property names fall through the switch and are ignored.
            while (reader.ReadProp())
            {
                switch (reader.PropName)
                {
                    case FontHolder.DataProperty:
                        {
                            string base64 = reader.ReadString();
                            // An empty Data value leaves data null, so nothing is embedded.
                            if (!string.IsNullOrEmpty(base64))
                            {
                                data = Convert.FromBase64String(base64);
                            }

                            break;
                        }
                    case FontHolder.nameProp:
                        name = reader.ReadString();
                        break;
                    case FontHolder.sizeProp:
                        size = reader.ReadFloat();
                        break;
                    case FontHolder.boldProp:
                        // Style flags only accumulate; a false or absent flag leaves the style
                        // unchanged.
                        if (reader.ReadBool())
                            style |= FontStyle.Bold;
                        break;
                    case FontHolder.italicProp:
                        if (reader.ReadBool())
                            style |= FontStyle.Italic;
                        break;
                    case FontHolder.underlineProp:
                        if (reader.ReadBool())
                            style |= FontStyle.Underline;
                        break;
                    case FontHolder.strikethroughProp:
                        if (reader.ReadBool())
                            style |= FontStyle.Strikeout;
                        break;
                    case FontHolder.charsetProp:
                        gdiCharSet = reader.ReadByte();
                        break;
                }
            }

            // A font is always stored, even if the node held no properties, so a loaded holder
            // never inherits from its parent.
            CurrentFont = new Font(name, size, style, gdiCharSet);
            if (data != null && data.Length > 0)
            {
                // The decoded bytes are kept only when this instance is a FontData; otherwise they
                // are discarded.
                FontData fontData = this as FontData;
                if (fontData != null)
                {
                    fontData.Data = data;
                    fontData.Embed = FontEmbedType.Auto;
                }
            }
        }
        /// <summary>
        /// Serializes the object to XML.
        /// </summary>
        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            // An unset holder writes nothing, so on reload it inherits again.
            if (null != CurrentFont)
            {
                writer.WriteString(FontHolder.nameProp, CurrentFont.Name);
                // False is passed as the default, matching the false that loading assumes when a
                // style property is absent.
                writer.WriteBool(FontHolder.boldProp, 0 != (CurrentFont.Style & FontStyle.Bold), false);
                writer.WriteBool(FontHolder.italicProp, 0 != (CurrentFont.Style & FontStyle.Italic), false);

                // Name, bold and italic are always written; a subclass can override this call to
                // change the rest.
                SerializeExtendedProperties(writer);
            }
        }

        internal virtual void SerializeExtendedProperties(C1WriterBase writer)
        {
            // Writes the remaining attributes, giving charset 1 as its default to match the
            // loaders.
            writer.WriteFloat(FontHolder.sizeProp, CurrentFont.Size);
            writer.WriteBool(FontHolder.underlineProp, 0 != (CurrentFont.Style & FontStyle.Underline), false);
            writer.WriteBool(FontHolder.strikethroughProp, 0 != (CurrentFont.Style & FontStyle.Strikeout), false);
            writer.WriteByte(FontHolder.charsetProp, CurrentFont.GdiCharSet, 1);
        }

        /// <summary>
        /// Deserializes the object from XML.
        /// </summary>
        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            // Same defaults as LoadFromNode, but Data is read here as raw bytes rather than
            // base64.
            byte[] data = null;
            string name = DefaultFontName;
            float size = DefaultFontSize;
            FontStyle style = 0;
            byte gdiCharSet = 1;

            while (reader.ReadProp())
            {
                switch (reader.PropName)
                {
                    case FontHolder.DataProperty:
                            data = reader.ReadBytes();
                        break;
                    case FontHolder.nameProp:
                        name = reader.ReadString();
                        break;
                    case FontHolder.sizeProp:
                        size = reader.ReadFloat();
                        break;
                    case FontHolder.boldProp:
                        if (reader.ReadBool())
                            style |= FontStyle.Bold;
                        break;
                    case FontHolder.italicProp:
                        if (reader.ReadBool())
                            style |= FontStyle.Italic;
                        break;
                    case FontHolder.underlineProp:
                        if (reader.ReadBool())
                            style |= FontStyle.Underline;
                        break;
                    case FontHolder.strikethroughProp:
                        if (reader.ReadBool())
                            style |= FontStyle.Strikeout;
                        break;
                    case FontHolder.charsetProp:
                        gdiCharSet = reader.ReadByte();
                        break;
                }
            }

            //check the font data
            if (data == null && !string.IsNullOrEmpty(name))
            {
                // When the node carries no bytes, a report-level font is looked up by name, bold
                // and italic, ignoring underline, strikethrough, size and charset. This happens
                // only when the serializer's root is a C1FlexReport whose Fonts collection is not
                // empty.
                var report = reader.Serializer.RootObject as C1FlexReport;
                if (report != null && report.Fonts.Count > 0)
                {
                    bool bold = ((style & FontStyle.Bold) == FontStyle.Bold) ? true : false;
                    bool italic = ((style & FontStyle.Italic) == FontStyle.Italic) ? true : false;
                    var fontData = report.Fonts.FindFont(name, bold, italic);
                    if (fontData != null)
                    {
                        EmbeddedFont = fontData;
                    }
                }
            }

            // Built after the lookup, from the same values, and always assigned, as in
            // LoadFromNode.
            CurrentFont = new Font(name, size, style, gdiCharSet);
            if (data != null && data.Length > 0)
            {
                // As when loading from a node, inline bytes are attached only when this is a
                // FontData.
                FontData fontData = this as FontData;
                if (fontData != null)
                {
                    fontData.Data = data;
                    fontData.Embed = FontEmbedType.Auto;
                }
            }
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }
    }
}
