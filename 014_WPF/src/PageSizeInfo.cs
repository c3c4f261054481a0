using System.Printing;

/// <summary>
/// One entry of the page size table: the printing size name, the portrait width and height in
/// millimeters, and the name shown in the page size combo box.
/// </summary>
internal class PageSizeInfo
{
    internal PageSizeInfo(PageMediaSizeName sizeName, double width, double height, string name)
    {
        SizeName = sizeName;
        Width = width;
        Height = height;
        Name = name;
    }

    internal PageMediaSizeName SizeName { get; private set; }

    internal double Width { get; private set; }

    internal double Height { get; private set; }

    internal string Name { get; private set; }
}
