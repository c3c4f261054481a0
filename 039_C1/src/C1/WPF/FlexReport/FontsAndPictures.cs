/*
 * Keeps a report's font list and the pictures of report fields, and opens the files and urls that
 * pictures point to. FontDataCollection holds FontData items and passes each item's
 * PropertyChanged on to its own subscribers, hooking items as they are inserted or replaced and
 * unhooking them as they are removed or cleared; it also finds fonts by name and style.
 * PictureHolder stores a picture either as a loaded image or as a string locator (file, url,
 * expression or not-yet-parsed text), tagged by a type, and writes and reads whichever of these
 * applies. ResolveImage turns not-yet-parsed text and expressions into images while the report
 * runs, and adds loaded images to a dictionary under a running key. ResourceNameParser.Open tries
 * the locator as a file path first and as a url second; each parser owns the stream it opened
 * until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using System.IO;
using System.ComponentModel;


namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Represents the collection of <see cref="FontData"/> elements.
    /// </summary>
    public class FontDataCollection : NotifyCollection<FontData>, IC1SerializableCollection
    {
        /// <summary>
        /// The report passed in at construction; Report returns it.
        /// </summary>
        private C1FlexReport _report;

        // Methods

        internal FontDataCollection(C1FlexReport report)
        {
            _report = report;
        }

        /// <summary>
        /// An empty font list is not written at all.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return this.Count > 0;
        }

        /// <summary>
        /// Each font gets ResetForExport here, and then Clear runs ClearItems, which unhooks every
        /// font and also calls its Reset, so every removed font goes through both resets in that
        /// order.
        /// </summary>
        internal void Reset()
        {
            foreach (var font in this)
            {
                font.ResetForExport();
            }
            this.Clear();
        }

        /// <summary>
        /// Clear comes first so the old items are unhooked before the new ones arrive. Each copy is
        /// built from a clone of the source font with FontEmbedType.None, and its Embed, Data and
        /// ResolvedFont are then taken from the source, so the copy ends up with the source's embed
        /// setting.
        /// </summary>
        internal virtual void CopyFrom(NotifyCollection<FontData> value)
        {
            this.Clear();
            foreach (var item in value)
            {
                FontData cloned = new FontData(item.Clone(), FontEmbedType.None);
                cloned.Embed = item.Embed;
                cloned.Data = item.Data;
                cloned.ResolvedFont = item.ResolvedFont;
                cloned.PropertyChanged += _propertyChanged;
                Add(cloned);
            }
        }

        /// <summary>Searches for FontData with specified parameters.</summary>
        /// <param name="fontName">Font family name.</param>
        /// <param name="bold">Whether the font would be bold or not.</param>
        /// <param name="italic">Whether the font would be italicized or not.</param>
        /// <returns>Searching result.</returns>
        public FontData FindFont(string fontName, bool bold, bool italic)
        {
            // A null or empty name returns null without looking at the items.
            if (string.IsNullOrEmpty(fontName))
                return null;

            // Holds the latest item whose name matches but whose style does not; it is overwritten
            // on each such item. Example: with Arial regular and Arial bold in the list, a search
            // for italic Arial returns Arial bold.
            FontData first = null;
            foreach (var fontData in Items)
            {
                // string.Equals compares ordinally and with case, so "arial" does not match
                // "Arial".
                if (fontData.EffectiveFont.Name.Equals(fontName))
                {
                    if (fontData.EffectiveFont.Bold == bold && fontData.EffectiveFont.Italic == italic)
                    {
	                    // An item whose name, bold flag and italic flag all match is returned at
	                    // once and ends the search.
	                    return fontData;
                    }
                    first = fontData;
                }
            }
            // Null when no item has the name; otherwise the latest same-name item with a different
            // style.
            return first;
        }

        /// <summary>Searches for FontData with specified parameters.</summary>
        /// <param name="font">Font holder.</param>
        /// <returns>Searching result.</returns>
        public FontData FindFont(C1.WPF.Document.Util.Font font)
        {
            // A null font stands for the default font, which is the item at index 0, the same one
            // the Default getter returns.
            if (font == null && this.Count > 0)
                return this[0];

            // Same search as the name-based overload, but each item is first compared by reference
            // with the given font. Items are checked in list order, so an earlier item with the
            // same name and style wins over a later item that holds the very same font object.
            FontData first = null;
            foreach (var fontData in Items)
            {
                if (ReferenceEquals(fontData.EffectiveFont, font))
                {
                    return fontData;
                }
                if (fontData.EffectiveFont.Name.Equals(font.Name))
                {
                    if (fontData.EffectiveFont.Bold == font.Bold && fontData.EffectiveFont.Italic == font.Italic)
                    {
	                    return fontData;
                    }
                    first = fontData;
                }
            }
            return first;
        }

        /// <summary>Gets the <see cref="C1FlexReport"/> object associated with the collection.</summary>
        public C1FlexReport Report { get { return _report; } }

        /// <summary>Gets the default font.</summary>
        public FontHolder Default
        {
            // Adds an empty default font the first time it is needed on an empty list, so index 0
            // always exists after this getter runs.
            get
            {
                if (Count == 0)
                    Add(new FontData(new FontHolder(null), FontEmbedType.None));
                return this[0];
            }
        }

        /// <summary>
        /// Removes all items from the System.Collections.ObjectModel.Collection&lt;T&gt;.
        /// </summary>
        protected override void ClearItems()
        {
            // Unhooking before the base clear means a removed font's later changes no longer reach
            // this collection's subscribers. Each font is also reset.
            foreach (var item in this)
            {
                item.PropertyChanged -= _propertyChanged;
                item.Reset();
            }
            base.ClearItems();
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        protected override void InsertItem(int index, FontData item)
        {
            // Every path that adds an item (Add and Insert) goes through here, so each added item
            // forwards its changes.
            item.PropertyChanged += _propertyChanged;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            // Unhooks only when the index is in range; the base call still runs and throws for a
            // bad index, as Collection<T> does.
            if (index >= 0 && index < this.Count)
            {
                this[index].PropertyChanged -= _propertyChanged;
            }
            base.RemoveItem(index);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, FontData item)
        {
            // The item being replaced is unhooked and the new one is hooked, so only items
            // currently in the list forward changes.
            if (index >= 0 && index < this.Count)
            {
                this[index].PropertyChanged -= _propertyChanged;
            }
            item.PropertyChanged += _propertyChanged;
            base.SetItem(index, item);
        }

        /// <summary>
        /// Backing delegate for the public event. Items are hooked with the delegate value held at
        /// that moment, because delegates are immutable, so a handler subscribed later reaches only
        /// items inserted after it subscribed.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;
        /// <summary>Occurs when the value of the property of some <see cref="FontData"/> was changed.</summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Used when a collection is read back. An item the list already contains (by Contains) is
        /// skipped, so the same item is not added twice.
        /// </summary>
        void IC1SerializableCollection.Add(object item)
        {
            var o = item as FontData;
            if (!this.Contains(o))
            {
                o.PropertyChanged += _propertyChanged;
                Add(o);
            }
        }
    }

    /// <summary>
    /// Represents a linked or embedded picture in a report.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PictureHolder : IC1Serializable
    {
        /// <summary>
        /// Tells which of the other fields carry the picture: _img for Image, _value for the string
        /// kinds, and both for File and Url once loaded.
        /// </summary>
        private PictureHolderType _type;
        /// <summary>
        /// The locator text: a path, url, expression or not-yet-parsed string, depending on _type.
        /// </summary>
        private string _value;
        private C1ImageHelper _img;
        /// <summary>
        /// Key under which ResolveImage added the image to the report dictionary; null until the
        /// image has been added.
        /// </summary>
        private string _picId;
        /// <summary>
        /// Property names for writing and reading; a written holder carries at most one of them.
        /// </summary>
        private const string ImagePropName = "Image";
        private const string UrlPropName = "Url";
        private const string FilePropName = "File";
        private const string ExpressionPropName = "Expression";
        private const string SourcePropName = "Source";

        internal PictureHolder()
        {
        }

        /// <summary>
        /// Encodes the single frame of the WPF bitmap as JPEG into memory and loads the helper from
        /// those bytes, so the copy goes through JPEG compression.
        /// </summary>
        private static C1ImageHelper CloneGdi(System.Windows.Media.Imaging.BitmapSource bmp)
        {
            System.Windows.Media.Imaging.JpegBitmapEncoder encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmp));
            var ms = new MemoryStream();
            encoder.Save(ms);
            return C1ImageHelper.FromStream(ms);
        }

        #region IC1Serializable

        /// <summary>
        /// Only a holder whose type is not Empty is written.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return _type != PictureHolderType.Empty;
        }

        /// <summary>
        /// Tells whether a plain value describes this picture. The holder itself always matches. An
        /// Image holder matches only the very same image object, not an equal copy. Empty matches
        /// only null. The string kinds match a string equal to the locator, so "logo.png" matches a
        /// File holder whose locator is "logo.png".
        /// </summary>
        internal bool MatchesValue(object value)
        {
            if (value as PictureHolder == this)
                return true;

            switch (_type)
            {
                case PictureHolderType.Image:
                    {
                        C1ImageHelper img = value as C1ImageHelper;
                        return ReferenceEquals(_img, img);
                    }
                case PictureHolderType.Empty:
                    return value == null;
                case PictureHolderType.Expression:
                case PictureHolderType.File:
                case PictureHolderType.Url:
                case PictureHolderType.UnparsedString:
                    return value is string && (string)value == _value;
            }

            return false;
        }

        /// <summary>
        /// Forgets the dictionary key so that the next ResolveImage adds the image again.
        /// </summary>
        internal void ClearDictionaryKey()
        {
            _picId = null;
        }

        /// <summary>
        /// Only the kinds resolved while the report runs (not-yet-parsed text and expressions) drop
        /// their image and key; file, url and image holders keep theirs.
        /// </summary>
        internal void ClearResolvedImage()
        {
            if (_type == PictureHolderType.UnparsedString || _type == PictureHolderType.Expression)
            {
                _img = null;
                _picId = null;
            }
        }

        /// <summary>
        /// Run with the report's script context and the dictionary that gathers images; res may be
        /// null, in which case nothing is added to a dictionary.
        /// </summary>
        internal void ResolveImage(C1FlexReport report, Dictionary res)
        {
            if (_type == PictureHolderType.Empty)
                return;

            if (_type == PictureHolderType.UnparsedString)
            {
                // Not-yet-parsed text is opened against the report's base path, first as a file
                // and then as a url. On success the type becomes File or Url for good and the
                // image is loaded. Otherwise it becomes an expression and is evaluated just below,
                // in this same call.
                using (ResourceNameParser result = ResourceNameParser.Open(_value, C1FlexReport.GetActualBasePath(report)))
                {
                    if (result != null)
                    {
                        _type = result is FileNameParser ? PictureHolderType.File : PictureHolderType.Url;
                        _picId = null;
                        _img = LoadImage(result.Stream);
                    }
                    else
                    {
                        _type = PictureHolderType.Expression;
                    }
                }
            }

            // Expressions are evaluated again on every call, so the image is cleared first. If
            // evaluation fails, the holder is left with no image.
            if (_type == PictureHolderType.Expression)
            {
                _img = null;
                _picId = null;
                object obj;
                if (!report.ScriptContext.TryEvaluateText(_value, null, out obj))
                {
                    return;
                }
                // The expression result is used either as a string or as raw bytes; any other
                // result type loads nothing.
                string s = obj as string;
                byte[] rawData = obj as byte[];

                if (!string.IsNullOrEmpty(s))
                {
                    // A string result is first tried as a location (file, then url), and its image
                    // is loaded when it opens.
                    using (var parser = ResourceNameParser.Open(s, C1FlexReport.GetActualBasePath(report)))
                    {
                        if (parser != null)
                        {
                            _img = LoadImage(parser.Stream);
                            return;
                        }
                    }
                    ////added support of base 64 string
                    try
                    {
                        // If it does not open, the string is tried as base64; a string that is not
                        // valid base64 is ignored, and since rawData is null for a string result,
                        // no image is loaded.
                        rawData = System.Convert.FromBase64String(s);
                    }
                    catch
                    {
                    }
                }
                // Raw bytes from the expression, or bytes decoded from base64, are loaded through
                // LoadImageFromBytes.
                if (rawData != null)
                {
                    _img = LoadImageFromBytes(rawData);
                }

            }
            else
            {
                // File, Url and Image holders add a loaded image to the dictionary once, using the
                // dictionary's count at that moment as the key: the first image added to an empty
                // dictionary gets "0", the next "1". Text that was just resolved to a file or url
                // also lands here in the same call, while expression images are never added.
                if (_img != null && string.IsNullOrEmpty(_picId) && res != null)
                {
                    _picId = res.Count.ToString();
                    res.Add(new DictionaryImage(_picId, new C1Image(_img)));
                }
            }
        }

        /// <summary>
        /// The raw locator string, for the string kinds.
        /// </summary>
        internal string Locator
        {
            get { return _value; }
        }

        /// <summary>
        /// The key ResolveImage assigned, or null if the image has not been added to a dictionary.
        /// </summary>
        internal string DictionaryKey
        {
            get { return _picId; }
        }

        /// <summary>
        /// Copies into an existing holder when there is one, so code holding that instance sees the
        /// new picture. A null target gets a new holder, and a null value sets the target to null.
        /// The dictionary key is not copied, so the copy starts without one.
        /// </summary>
        internal static void CopyInto(ref PictureHolder thisRef, PictureHolder value)
        {
            if (thisRef == null)
            {
                if (value != null)
                {
                    thisRef = new PictureHolder() { _img = value._img, _type = value._type, _value = value._value };
                }
                return;
            }
            if (value == null)
            {
                thisRef = null;
                return;
            }
            thisRef._img = value._img;
            thisRef._type = value._type;
            thisRef._value = value._value;
        }

        /// <summary>
        /// True when both are null, false when only one is null; otherwise the result of
        /// MatchesValue.
        /// </summary>
        internal static bool AreValuesEqual(PictureHolder picHolde, object value)
        {
            return picHolde == null && value == null || (picHolde != null && value != null && picHolde.MatchesValue(value));
        }

        /// <summary>
        /// Copies the whole source stream into memory and rewinds it, so the image reads from the
        /// start and no longer needs the source stream, which the callers dispose right after. If
        /// loading fails, the buffer is disposed and null is returned instead of an exception.
        /// </summary>
        internal static C1ImageHelper LoadImage(System.IO.Stream stream)
        {
            MemoryStream ms = new System.IO.MemoryStream();
            Utils.CopyStream(stream, ms);
            ms.Seek(0, SeekOrigin.Begin);

            try
            {
                return C1ImageHelper.FromStream(ms);
            }
            catch
            {
                ms.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Null or empty bytes give no image.
        /// </summary>
        internal static C1ImageHelper LoadImageFromBytes(byte[] rawData)
        {
            if (rawData == null || rawData.Length == 0)
                return null;

            int offset = 0;
            // When the first two bytes are 21 and 28 and there are at least 80 bytes, the image
            // data is taken to start later in the array: the code scans from offset 78 for the
            // two-byte pair 0x42 0x4D.
            if (rawData[0] == 21 && rawData[1] == 28 && rawData.Length >= 80)
            {
                offset = 78;
                // The scan stops one byte before the end, so offset + 1 always stays inside the
                // array.
                for (; offset < rawData.Length - 1; offset++)
                {
                    if (rawData[offset] == 0x42 && rawData[offset + 1] == 0x4D)
                        break;
                }

                // If the pair was not found, the start falls back to the fixed offset 135.
                if (rawData[offset] != 0x42 || rawData[offset + 1] != 0x4D)
                {
                    offset = 135;
                }
            }
            // The stream reads the array from offset to the end without copying the bytes. A
            // failed load disposes it and returns null.
            MemoryStream ms = new MemoryStream(rawData, offset, rawData.Length - offset);
            try
            {
                return C1ImageHelper.FromStream(ms);
            }
            catch
            {
                ms.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Image holders show a bracketed placeholder text, with one text when there is no
            // image and another when there is one; the other kinds show their locator.
            if (Type == PictureHolderType.Image)
            {
                if (Image == null)
                    return Strings.GetNoneInBrackets();
                return Strings.GetPictureInBrackets();
            }
            return _value;
        }

        /// <summary>
        /// Gets the <see cref="C1.WPF.Document.C1ImageHelper"/> object.
        /// </summary>
        /// <remarks>
        /// This property will be not null only if <see cref="Type"/> is 
        /// <b>Image</b>. 
        /// </remarks>
        public C1ImageHelper Image { get { return _img; } }
        /// <summary>
        /// Gets the picture type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PictureHolderType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PictureHolder"/> class based on an object
        /// and a base path.
        /// </summary>
        /// <param name="value">The object to determine the type of picture.</param>
        /// <param name="basePath">Determines the base path of the resource file.</param>
        /// <returns>Initialized <see cref="PictureHolder"/> instance.</returns>
        public static PictureHolder FromObject(object value, string basePath)
        {
            // A null value gives a holder with every field at its default.
            if (value == null)
                return new PictureHolder();

            C1ImageHelper img = value as C1ImageHelper;
            if (img != null)
            {
                return new PictureHolder() { _img = img, _type = PictureHolderType.Image };
            }

            // A System.Drawing image is written to memory in its own raw format and loaded from
            // there.
            System.Drawing.Image picture = value as System.Drawing.Image;
            if (picture != null)
            {
                var ms = new MemoryStream();
                Utils.WriteImageToStream(picture, picture.RawFormat, ms);

                return new PictureHolder()
                       {
                           _img = C1ImageHelper.FromStream(ms),
                           _type = PictureHolderType.Image
                       };
            }

            System.Windows.Media.Imaging.BitmapSource wpfPicture = value as System.Windows.Media.Imaging.BitmapSource;
            if (wpfPicture != null)
            {
                return new PictureHolder()
                       {
                           _img = CloneGdi(wpfPicture),
                           _type = PictureHolderType.Image
                       };
            }
            // Strings are trimmed and sorted by their first character and content. "=Fields.Photo"
            // becomes the expression "Fields.Photo". "[Photo]", or "logo" with no dot, is kept
            // whole as an expression. Anything else, such as "logo.png", is opened as a file and
            // then as a url: on success it gives a File or Url holder with the trimmed text and
            // the loaded image; otherwise it gives not-yet-parsed text holding the untrimmed
            // string.
            string s = value as string;
            if (!string.IsNullOrEmpty(s))
            {
                string val = s.Trim();
                if (val[0] == '=') //Expression
                {
                    return new PictureHolder() { _type = PictureHolderType.Expression, _value = val.Substring(1) };
                }

                if (val.StartsWith("[") || val.IndexOf(".", StringComparison.Ordinal) < 0)
                {
                    //treat as expression even when "=" is not present in the front
                    return new PictureHolder() { _type = PictureHolderType.Expression, _value = val };
                }
                using (ResourceNameParser result = ResourceNameParser.Open(s, basePath))
                {
                    if (result != null)
                    {
                        return new PictureHolder
                       {
                           _img = LoadImage(result.Stream),
                           _type = (result is FileNameParser) ? PictureHolderType.File : PictureHolderType.Url,
                           _value = val
                       };
                    }
                    return new PictureHolder() { _value = s, _type = PictureHolderType.UnparsedString };
                }
            }

            // Bytes become an Image holder only if they load; otherwise they fall through and end
            // in the exception below, as does an empty string.
            byte[] rawData = value as byte[];
            if (rawData != null)
            {
                img = LoadImageFromBytes(rawData);
                if (img != null)
                {
                    return new PictureHolder() { _img = img, _type = PictureHolderType.Image };
                }
            }
            // Another holder is copied field by field, without its dictionary key.
            PictureHolder picHolder = value as PictureHolder;
            if (picHolder != null)
            {
                return new PictureHolder()
                {
                    _img = picHolder._img,
                    _type = picHolder._type,
                    _value = picHolder._value
                };
            }


            // Any other value type throws ArgumentException.
            throw new ArgumentException(Strings.InvalidPictureHolderParameter);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PictureHolder"/> class holding a string with expression.
        /// </summary>
        /// <param name="expression">The string expression.</param>
        /// <returns>Initialized <see cref="PictureHolder"/> instance.</returns>
        public static PictureHolder FromExpression(string expression)
        {
            // The expression is stored exactly as given; no leading "=" is removed here.
            return new PictureHolder() { _type = PictureHolderType.Expression, _value = expression };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PictureHolder"/> class holding a link to the picture file.
        /// </summary>
        /// <param name="fileName">The image file name.</param>
        /// <param name="basePath">The base path of the resource file.</param>
        /// <returns>Initialized <see cref="PictureHolder"/> instance.</returns>
        public static PictureHolder FromFile(string fileName, string basePath)
        {
            // A file that cannot be opened still gives a File holder with no image, so the path is
            // kept and can be written. The parser, and its stream, is disposed after the image is
            // loaded.
            var result = FileNameParser.Open(fileName, basePath);
            if (result == null)
            {
                return new PictureHolder { _img = null, _value = fileName, _type = PictureHolderType.File };
            }
            using (result)
            {
                return new PictureHolder
                {
                    _img = LoadImage(result.Stream),
                    _value = fileName,
                    _type = PictureHolderType.File
                };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PictureHolder"/> class holding a link to the
        /// web picture.
        /// </summary>
        /// <param name="url">The web picture link.</param>
        /// <param name="basePath">The base path of the resource file.</param>
        /// <returns>Initialized <see cref="PictureHolder"/> instance.</returns>
        public static PictureHolder FromUrl(string url, string basePath)
        {
            // Same as FromFile: a url that cannot be fetched still gives a Url holder that keeps
            // its locator but has no image.
            var result = UrlParser.Open(url, basePath);
            if (result == null)
            {
                return new PictureHolder { _img = null, _value = url, _type = PictureHolderType.Url };
            }
            using (result)
            {
                return new PictureHolder
                {
                    _img = LoadImage(result.Stream),
                    _value = url,
                    _type = PictureHolderType.Url
                };
            }
        }

        /// <summary>
        /// Operator overload to work with <see cref="C1.WPF.Document.C1ImageHelper"/> class.
        /// Occurs implicit cast.
        /// </summary>
        /// <param name="picHolder">The source value.</param>
        /// <returns>Returns the <see cref="C1.WPF.Document.C1ImageHelper"/> object held by the instance.</returns>
        public static implicit operator C1ImageHelper(PictureHolder picHolder)
        {
            // Returns the loaded image, which is null for holders that have none.
            return picHolder.Image;
        }

        /// <summary>
        /// Image bytes are written for Image holders, and for File, Url and not-yet-parsed holders
        /// when the serializer's SerializeResourcesData is set and an image is loaded. Otherwise
        /// only the locator is written under the key for its type. Example: a File holder with
        /// SerializeResourcesData off writes just its path under "File". Expressions always write
        /// their text, and Empty writes nothing.
        /// </summary>
        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            var s = (FontSerializer)writer.Serializer;

            if (_img != null)
            {
                if (_type == PictureHolderType.Image || ((_type == PictureHolderType.File || _type == PictureHolderType.Url || _type == PictureHolderType.UnparsedString) && s.SerializeResourcesData))
                {
                    writer.WriteImage(ImagePropName, _img);
                    return;
                }
            }
            if (_type == PictureHolderType.UnparsedString)
            {
                writer.WriteString(SourcePropName, _value);
                return;
            }
            if (_type == PictureHolderType.Expression)
            {
                writer.WriteString(ExpressionPropName, _value);
                return;
            }
            if (_type == PictureHolderType.File)
            {
                writer.WriteString(FilePropName, _value);
                return;
            }
            if (_type == PictureHolderType.Url)
            {
                writer.WriteString(UrlPropName, _value);
                return;
            }
        }

        /// <summary>
        /// Reads only the first property of the holder. With no properties, the holder becomes
        /// Empty.
        /// </summary>
        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            if (reader.ReadProp())
            {
                switch (reader.PropName)
                {
                    case ExpressionPropName:
                        _type = PictureHolderType.Expression;
                        _value = reader.ReadString();
                        _img = null;
                        break;
                    case SourcePropName:
                        _type = PictureHolderType.UnparsedString;
                        _value = reader.ReadString();
                        _img = null;
                        break;
                    // Files and urls are opened again against the serializer's base path; if one
                    // cannot be opened, the type and locator are kept but there is no image.
                    case FilePropName:
                        _type = PictureHolderType.File;
                        _value = reader.ReadString();
                        var result = FileNameParser.Open(_value, reader.Serializer.BasePath);
                        if (result == null)
                        {
                            _img = null;
                        }
                        else
                        {
                            using (result)
                            {
                                _img = LoadImage(result.Stream);
                            }
                        }
                        break;
                    case UrlPropName:
                        _type = PictureHolderType.Url;
                        _value = reader.ReadString();
                        var urlResult = UrlParser.Open(_value, reader.Serializer.BasePath);
                        if (urlResult == null)
                        {
                            _img = null;
                        }
                        else
                        {
                            using (urlResult)
                            {
                                _img = LoadImage(urlResult.Stream);
                            }
                        }
                        break;
                    // Stored image bytes make the holder an Image holder.
                    case ImagePropName:
                        _type = PictureHolderType.Image;
                        _img = reader.ReadImage();
                        break;
                    
                    // An unknown key leaves the holder as it was.
                    default:
                        //unknown, ignore
                        break;
                }
            }
            else
            {
                _type = PictureHolderType.Empty;
                _value = null;
                _img = null;
            }
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }

        #endregion IC1Serializable
    }


    /// <summary>
    /// Represents a location from which a resource is retrieved.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ResourceNameParser : IDisposable
    {
        /// <summary>
        /// Provides the stream to use as the content.
        /// </summary>
        public abstract Stream Stream { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceNameParser"/> class.
        /// </summary>
        protected ResourceNameParser()
        {
        }

        /// <summary>
        /// Releases allocated resources.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Opens a resource as a file or, failing that, as a url.
        /// </summary>
        /// <param name="location">The resource location.</param>
        /// <param name="basePath">The base path.</param>
        /// <returns>The result of open operation.</returns>
        public static ResourceNameParser Open(string location, string basePath)
        {
            // Null or empty locations give null. An existing file wins over the url reading of the
            // same text. The caller owns the returned parser and must dispose it to close its
            // stream.
            if (string.IsNullOrEmpty(location))
            {
                return null;
            }

            ResourceNameParser result = FileNameParser.Open(location, basePath);
            if (result != null)
            {
                return result;
            }
            result = UrlParser.Open(location, basePath);
            if (result != null)
            {
                return result;
            }

            return null;
        }
    }

    /// <summary>
    /// Represents file parser.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FileNameParser : ResourceNameParser
    {
        /// <summary>
        /// The location exactly as given, and the path it resolved to.
        /// </summary>
        private string _name;
        private string _fullName;
        private Stream _strm;
        /// <summary>
        /// Marker that opens a special folder tag, matched without regard to case; the folder name
        /// runs from after it up to the next ')'.
        /// </summary>
        private const string ContainsSpecialFolder = "?(specialfolder.";
        private const string BasePath = "BasePath";
        private const string SystemDefault = "SystemDefault";

        private FileNameParser()
        {
        }

        /// <summary>
        /// Releases allocated resources.
        /// </summary>
        public override void Dispose()
        {
            // Closes the file stream, if one was opened, and clears it, so a second Dispose does
            // nothing more.
            base.Dispose();
            if (_strm != null)
            {
                _strm.Dispose();
                _strm = null;
            }
        }

        /// <summary>
        /// Provides the stream to use as the content.
        /// </summary>
        public override Stream Stream
        {
            get
            {
                return _strm;
            }
        }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string FileName
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the full file name.
        /// </summary>
        public string FullFileName
        {
            get { return _fullName; }
        }

        /// <summary>
        /// Maps a tag's folder name to a path: "BasePath" gives the base path passed in,
        /// "SystemDefault" gives the Personal folder, and any Environment.SpecialFolder member name
        /// gives that folder (Enum.TryParse here is case-sensitive). Anything else gives an empty
        /// string.
        /// </summary>
        private static string ConvertSpecialFolderToPath(string specialFolder, string basePath)
        {
            if (string.IsNullOrEmpty(specialFolder))
            {
                return string.Empty;
            }

            if (string.Compare(specialFolder, BasePath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return basePath;
            }

            if (string.Compare(specialFolder, SystemDefault, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            Environment.SpecialFolder folder;
            if (Enum.TryParse(specialFolder, out folder))
            {
                return Environment.GetFolderPath(folder);
            }

            return string.Empty;
        }

        /// <summary>
        ///  Replaces special folder tags in source string with their values.
        /// </summary>
        /// <param name="input">Source string that may contain special folder tags.</param>
        /// <param name="basePath">Base path value.</param>
        /// <returns>String where special folder tags are replaced with their values.</returns>
        public static string ReplaceSpecialFolderTags(string input, string basePath)
        {
            // Replaces each tag in turn until none is left. Example with base path C:\Reports:
            // "?(specialfolder.BasePath)\img\a.png" gives front "", folder "C:\Reports" with a
            // separator added, and rest "img\a.png" with its leading separator removed, so the
            // result is "C:\Reports\img\a.png".
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            string oldValue = input;
            try
            {
                while (true)
                {
                    int tagIndex = input.IndexOf(ContainsSpecialFolder, StringComparison.OrdinalIgnoreCase);
                    if (tagIndex < 0)
                    {
                        break;
                    }

                    // A tag with no closing ')' stops the loop, and the string is returned with
                    // that tag still in it.
                    int tagEndIndex = input.IndexOf(')', tagIndex + ContainsSpecialFolder.Length);
                    if (tagEndIndex < 0)
                    {
                        break; // without tag end, end loop and return invalid string
                    }

                    int specFolderBegin = tagIndex + ContainsSpecialFolder.Length;
                    int specFolderLen = tagEndIndex - specFolderBegin;
                    string emid = ConvertSpecialFolderToPath(input.Substring(specFolderBegin, specFolderLen), basePath);
                    string front = input.Substring(0, tagIndex);
                    string back = input.Substring(tagEndIndex + 1);

                    // concatenate path where it is necessary
                    if (!string.IsNullOrEmpty(back) && !string.IsNullOrEmpty(emid))
                    {
                        if (emid[emid.Length - 1] != System.IO.Path.DirectorySeparatorChar && emid[emid.Length - 1] != System.IO.Path.AltDirectorySeparatorChar)
                        {
                            emid += System.IO.Path.DirectorySeparatorChar;
                        }

                        if (back[0] == System.IO.Path.DirectorySeparatorChar || back[0] == System.IO.Path.AltDirectorySeparatorChar)
                        {
                            back = back.Substring(1);
                        }

                        input = front + emid + back;
                    }
                    else
                    {
                        // When the rest or the folder path is empty, only the text before the tag
                        // and the folder path are kept, so an unknown folder name drops everything
                        // after its tag.
                        input = front + emid;
                    }
                }

                return input;
            }
            catch
            {
                // Any exception during the replacement returns the input unchanged.
                return oldValue;
            }
        }

        /// <summary>
        /// Opens a file.
        /// </summary>
        /// <param name="location">The file name.</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="openStream">Whether the file stream should be opened.</param>
        /// <returns>The result of open operation.</returns>
        public static FileNameParser Open(string location, string basePath, bool openStream = true)
        {
            // Paths with a tag skip the check for invalid characters and are used as the tags
            // expand. Other paths are used as given when rooted; otherwise they are combined with
            // basePath, or with C1FlexReport.DefaultBasePath, or with the current directory, in
            // that order.
            if (string.IsNullOrEmpty(location))
            {
                return null;
            }

            string fullname;
            if (location.IndexOf(ContainsSpecialFolder, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                fullname = ReplaceSpecialFolderTags(location, basePath);
            }
            else
            {
                if (location.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                {
                    return null;
                }

                if (System.IO.Path.IsPathRooted(location))
                {
                    fullname = location;
                }
                else if (!string.IsNullOrEmpty(basePath))
                {
                    fullname = System.IO.Path.Combine(basePath, location);
                }
                else if (!string.IsNullOrEmpty(C1FlexReport.DefaultBasePath))
                {
                    fullname = System.IO.Path.Combine(C1FlexReport.DefaultBasePath, location);
                }
                else
                {
                    fullname = System.IO.Path.Combine(Environment.CurrentDirectory, location);
                }
            }

            // A missing file, or a file that cannot be opened, gives null rather than an
            // exception.
            if (!System.IO.File.Exists(fullname))
            {
                return null;
            }

            try
            {
                Stream strm;
                // With openStream false, the parser carries only the two names and its Stream is
                // null. The file is opened read-only and lets others read it too.
                if (openStream)
                {
                    strm = new System.IO.FileStream(fullname, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                }
                else
                {
                    strm = null;
                }
                return new FileNameParser() { _name = location, _fullName = fullname, _strm = strm };
            }
            catch
            {
            }
            return null;
        }
    }

    /// <summary>
    /// Represents url parser.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class UrlParser : ResourceNameParser
    {
        /// <summary>
        /// The location as given, and the absolute Uri that was fetched.
        /// </summary>
        private string _url;
        private Uri _uri;

        // the underlying response from where data transfer happens
        private System.Net.WebResponse _response;

        // forwarded stream to the underlying one
        private Stream _strm;

        private UrlParser()
        {
        }

        /// <summary>
        /// Releases allocated resources.
        /// </summary>
        public override void Dispose()
        {
            // Drops the response reference and disposes the content stream.
            base.Dispose();
            if (_response != null)
            {
                _response = null;
            }
            if (_strm != null)
            {
                _strm.Dispose();
                _strm = null;
            }
        }

        /// <summary>
        /// Provides the stream to use as the content.
        /// </summary>
        public override Stream Stream
        {
            get
            {
                return _strm;
            }
        }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string Location
        {
            get { return _url; }
        }

        /// <summary>
        /// Gets the <see cref="System.Uri"/> referred to by this instance.
        /// </summary>
        public Uri Uri
        {
            get { return _uri; }
        }


        /// <summary>
        /// Opens a url.
        /// </summary>
        /// <param name="location">The url.</param>
        /// <param name="basePath">The base path.</param>
        /// <returns>The result of open operation.</returns>
        public static UrlParser Open(string location, string basePath)
        {
            // Text that is not a valid Uri gives null. A relative Uri is resolved against
            // basePath, then DefaultBasePath, then the current directory. When resolving fails,
            // the Uri stays relative, and the request below throws and gives null.
            Uri uri;
            if (!Uri.TryCreate(location, UriKind.RelativeOrAbsolute, out uri))
            {
                return null;
            }

            try
            {
                if (!uri.IsAbsoluteUri)
                {
                    Uri baseUri;
                    bool baseCreated;
                    if (!string.IsNullOrEmpty(basePath))
                    {
                        baseCreated = Uri.TryCreate(basePath, UriKind.Absolute, out baseUri);
                    }
                    else if (!string.IsNullOrEmpty(C1FlexReport.DefaultBasePath))
                    {
                        baseCreated = Uri.TryCreate(C1FlexReport.DefaultBasePath, UriKind.Absolute, out baseUri);
                    }
                    else
                    {
                        baseCreated = Uri.TryCreate(Environment.CurrentDirectory, UriKind.Absolute, out baseUri);
                    }
                    Uri absUri;
                    if (baseCreated && Uri.TryCreate(baseUri, uri, out absUri))
                    {
                        // Against a file base, a location holding invalid path characters gives
                        // null.
                        if (baseUri.IsFile)
                        {
                            if (string.IsNullOrEmpty(location) || location.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                            {
                                return null;
                            }
                        }
                        uri = absUri;
                    }
                }
                // The request blocks until the response arrives. A status outside the success
                // range gives null, and any exception while requesting or reading gives null as
                // well.
                using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient())
                {
                    System.Net.Http.HttpResponseMessage response = httpClient.GetAsync(uri).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        // The response content stream becomes the parser's stream, which Dispose
                        // closes.
                        Stream strm = response.Content.ReadAsStreamAsync().Result;
                        return new UrlParser() { _url = location, _uri = uri, _strm = strm };
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
            }

            return null;
        }
    }
}
