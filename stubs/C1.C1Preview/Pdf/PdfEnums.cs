// Stand-in for the PDF engine's form field enums and strings (outside code).
using System;

namespace C1.WPF.Pdf
{
    /// <summary>
    /// The kind of a form field: the widget kinds a page records and the field kinds the fields
    /// report, which share values (a push button is a button, a text field a text box, a list a list
    /// box).
    /// </summary>
    internal enum PdfFieldType
    {
        Button = 0,
        PushButton = Button,
        CheckBox = 1,
        RadioButton = 2,
        TextBox = 3,
        Text = TextBox,
        ListBox = 4,
        List = ListBox,
        Combo = 5
    }

    /// <summary>The field flags (Ff) of a form field; values are the PDF bits.</summary>
    [Flags]
    internal enum PdfAcrofieldFlags
    {
        None = 0,
        ReadOnly = 1 << 0,
        Required = 1 << 1,
        Multiline = 1 << 12,
        Password = 1 << 13,
        PushButton = 1 << 16,
        Combo = 1 << 17,
        Edit = 1 << 18,
        Sort = 1 << 19,
        FileSelect = 1 << 20,
        Multiselect = 1 << 21,
        DoNotSpellCheck = 1 << 22,
        DoNotScroll = 1 << 23
    }

    /// <summary>The PDF engine's messages.</summary>
    internal static class Strings
    {
        internal static class Errors
        {
            internal static string UnsupportedRotationAngle
            {
                get { return "The rotation angle must be 0, 90, 180 or 270 degrees."; }
            }
        }
    }
}
