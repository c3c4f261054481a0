/*
 * Maps each CheckMark setting to a named property for the document serializer. Each RegisterProp
 * call pairs a key with a writer lambda that reads the private field and a reader lambda that
 * assigns it. Scalar writers pass the value together with its default constant. Image and font
 * writers write only when something is set, and image readers always build a fresh PictureHolder
 * for the stored data.
 */
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    partial class CheckMark
    {
        internal class CheckMarkPropsTable : C1PropsTable<CheckMark>
        {
            const string PropStyle = "Style";
            const string PropCheckedSymbol = "CheckedSymbol";
            const string PropUncheckedSymbol = "UncheckedSymbol";
            const string PropIndeterminateSymbol = "IndeterminateSymbol";
            const string PropCheckedImage = "CheckedImage";
            const string PropUncheckedImage = "UncheckedImage";
            const string PropIndeterminateImage = "IndeterminateImage";
            const string PropFont = "Font";


            /// <summary>
            /// The same constant serves as both the registration key and the written name, so the
            /// two cannot drift apart.
            /// </summary>
            public CheckMarkPropsTable()
            {
                RegisterProp(PropStyle,
                    (w, obj) => w.WriteEnum(PropStyle, obj._style, DefaultStyle),
                    (r, obj) => obj._style = r.ReadEnum<CheckMarkStyle>());

                RegisterProp(PropCheckedSymbol,
                    (w, obj) => w.WriteChar(PropCheckedSymbol, obj._chkSymbol, DefaultCheckedSymbol),
                    (r, obj) => obj._chkSymbol = r.ReadChar());

                RegisterProp(PropUncheckedSymbol,
                    (w, obj) => w.WriteChar(PropUncheckedSymbol, obj._unchkSymbol, DefaultUncheckedSymbol),
                    (r, obj) => obj._unchkSymbol = r.ReadChar());

                RegisterProp(PropIndeterminateSymbol,
                    (w, obj) => w.WriteChar(PropIndeterminateSymbol, obj._indeterminateSymbol, DefaultIndeterminateSymbol),
                    (r, obj) => obj._indeterminateSymbol = r.ReadChar());

                // A null image writes nothing; on reading, any existing holder is replaced by a
                // new PictureHolder filled by ReadObject, with null passed as the second argument.
                RegisterProp(PropCheckedImage,
                    (w, obj) =>
                    {
                        if (obj._chkImg != null)
                            w.WriteObject(PropCheckedImage, obj._chkImg, false, false);
                    },
                    (r, obj) =>
                    {
                        obj._chkImg = new PictureHolder();
                        r.ReadObject(obj._chkImg, null);
                    });

                RegisterProp(PropUncheckedImage,
                    (w, obj) =>
                    {
                        if (obj._unchkImg != null)
                            w.WriteObject(PropUncheckedImage, obj._unchkImg, false, false);
                    },
                    (r, obj) =>
                    {
                        obj._unchkImg = new PictureHolder();
                        r.ReadObject(obj._unchkImg, null);
                    });

                RegisterProp(PropIndeterminateImage,
                    (w, obj) =>
                    {
                        if (obj._indeterminateImg != null)
                            w.WriteObject(PropIndeterminateImage, obj._indeterminateImg, false, false);
                    },
                    (r, obj) =>
                    {
                        obj._indeterminateImg = new PictureHolder();
                        r.ReadObject(obj._indeterminateImg, null);
                    });

                // The font is written only when ShouldSerializeFont is true, and reading fills the
                // existing _font in place instead of replacing it, so the instance created by the
                // CheckMark constructor is kept.
                RegisterProp(PropFont,
                    (w, obj) =>
                    {
                        if (obj.ShouldSerializeFont())
                            global::FontSerializer2.WriteFont(w, PropFont, obj._font);
                    },
                    (r, obj) =>
                    {
                        global::FontSerializer2.ReadFont(r, obj._font);
                    });
            }
        }
    }
}
