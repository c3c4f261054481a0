// Stand-in for the preview engine's serializer data wrappers (outside code): the values a link
// hands to the serializer for its image, icon or raw data.
using System.Drawing;

namespace C1.C1Preview.Serialization.Serializer
{
    /// <summary>Raw bytes saved as they are.</summary>
    public class C1DData
    {
        public C1DData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    /// <summary>An image, saved in its own format.</summary>
    public class C1DImageData
    {
        public C1DImageData(Image image)
        {
            Image = image;
        }

        public Image Image { get; private set; }
    }

    /// <summary>Bytes saved as a part of their own in the Open XML format.</summary>
    public class OpenXmlData
    {
        public OpenXmlData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}

namespace C1.C1Preview.Serialization
{
    /// <summary>An icon, saved in its own format.</summary>
    public class C1DIconData
    {
        public C1DIconData(Icon icon)
        {
            Icon = icon;
        }

        public Icon Icon { get; private set; }
    }
}
