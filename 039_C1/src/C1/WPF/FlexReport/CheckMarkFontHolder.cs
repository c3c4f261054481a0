/*
 * Supplies the check mark font: a FontHolder whose default is one static WingDings size 9 font
 * shared by every instance.
 */
using C1.WPF.Document;
using C1.WPF.Document.Util;

namespace C1.WPF.FlexReport
{
    partial class CheckMark
    {
        class CheckMarkFont : FontHolder
        {
            const string DefaultFontFamily = "WingDings";
            const float DefaultFontSize = 9;


            public CheckMarkFont() : base(null) { }


            static readonly C1.WPF.Document.Util.Font _extraDefaultFont = new C1.WPF.Document.Util.Font(DefaultFontFamily, DefaultFontSize);


            internal override C1.WPF.Document.Util.Font GetDefaultFont()
            {
                return _extraDefaultFont;
            }
        }
    }
}
