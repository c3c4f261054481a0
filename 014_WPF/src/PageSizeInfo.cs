using System.Printing;

/// <summary>
/// One entry of the page size table: the printing size name, the portrait width and height in
/// millimeters, and the name shown in the page size combo box.
/// </summary>
internal class PageSizeInfo
{
    internal PageSizeInfo(PageMediaSizeName sizeName, double w, double h, string name)
    {
        SizeName = sizeName;
        W = w;
        H = h;
        Name = name;
    }

    internal PageMediaSizeName SizeName { get; private set; }

    internal double W { get; private set; }

    internal double H { get; private set; }

    internal string Name { get; private set; }
}
