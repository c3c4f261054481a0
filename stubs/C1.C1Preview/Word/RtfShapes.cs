// Stand-in for the RTF document library's drawing objects (outside code): the shape lists of a
// drawing group, path points, the shape property bag ({\sp{\sn name}{\sv value}}) and pictures.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>The shapes of a drawing group.</summary>
internal class ShapeCollection2 : CollectionBase2
{
    internal ShapeCollection2(RtfNode2 owner)
        : base(owner)
    {
    }

    public new Shape this[int index]
    {
        get { return (Shape)base[index]; }
    }
}

/// <summary>The text elements of a text shape.</summary>
internal class ShapeList : ChildList
{
    internal ShapeList(RtfNode2 owner)
        : base(owner)
    {
    }
}

/// <summary>A point of a freeform path; IsCurve marks a Bézier control or end point.</summary>
internal struct PathPoint
{
    internal PathPoint(float x, float y)
        : this(x, y, false)
    {
    }

    internal PathPoint(float x, float y, bool isCurve)
    {
        X = x;
        Y = y;
        IsCurve = isCurve;
    }

    internal float X { get; private set; }

    internal float Y { get; private set; }

    internal bool IsCurve { get; private set; }
}

/// <summary>
/// A picture of a shape ({\pict ...}): the image, written as PNG data (\pngblip) in hex.
/// </summary>
internal class ShapeBlip
{
    internal ShapeBlip(Image image)
        : this(null, image)
    {
    }

    internal ShapeBlip(RtfNode2 owner, Image image)
    {
        Owner = owner;
        Image = image;
    }

    internal RtfNode2 Owner { get; private set; }

    internal Image Image { get; private set; }

    /// <summary>Pictures use no colour of the table.</summary>
    internal void RegisterColors(DocumentSettings settings)
    {
    }

    internal void WriteRtf(RtfWriter writer)
    {
        writer.OpenGroup();
        writer.WriteControl("pict");
        writer.WriteControl("pngblip");
        writer.WriteControl("picw", Image.Width);
        writer.WriteControl("pich", Image.Height);
        writer.WriteSeparator();
        using (MemoryStream ms = new MemoryStream())
        {
            Image.Save(ms, ImageFormat.Png);
            StringBuilder hex = new StringBuilder();
            foreach (byte b in ms.ToArray())
                hex.Append(b.ToString("x2"));
            writer.WriteText(hex.ToString(), false, true);
        }
        writer.CloseGroup();
    }

    /// <summary>Reads a {\pict} group the reader is at the start of.</summary>
    internal static ShapeBlip ReadRtf(RtfReader reader, RtfNode2 owner)
    {
        int depth = reader.Index;
        StringBuilder hex = new StringBuilder();
        while (reader.Read(false, false))
        {
            if (reader.IsGroupEnd && reader.Index < depth)
                break;
            if (reader.Kind == TokenKind.Text)
                hex.Append(reader.Value.Trim());
        }
        byte[] data = new byte[hex.Length / 2];
        for (int i = 0; i < data.Length; i++)
            data[i] = Convert.ToByte(hex.ToString(2 * i, 2), 16);
        return new ShapeBlip(owner, Image.FromStream(new MemoryStream(data)));
    }
}

/// <summary>
/// The properties of a shape by name, as RTF stores them: each one a group {\sp{\sn name}{\sv
/// value}}. Values are typed by the property's name the way the RTF shape properties are: flags
/// ("f...") are bool, colours ("...Color") Color, "adjustValue" float, arrays int[] and int[,],
/// pictures ShapeBlip, the hyperlink string, the others int.
/// </summary>
internal class PropertyBag
{
    private readonly RtfNode2 _owner;
    private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
    private readonly List<string> _order = new List<string>();

    internal PropertyBag(RtfNode2 owner)
    {
        _owner = owner;
    }

    internal object this[string name]
    {
        get
        {
            object value;
            return _values.TryGetValue(name, out value) ? value : null;
        }
        set
        {
            if (!_values.ContainsKey(name))
                _order.Add(name);
            _values[name] = value;
        }
    }

    internal bool Contains(string name)
    {
        return _values.ContainsKey(name);
    }

    internal bool ContainsKey(string name)
    {
        return Contains(name);
    }

    internal bool IsEmpty
    {
        get { return _values.Count == 0; }
    }

    private DocumentSettings Settings
    {
        get { return _owner != null ? _owner.ColorTable : DocumentSettings.Default; }
    }

    #region writing
    internal void WriteRtf(RtfWriter writer)
    {
        foreach (string name in _order)
        {
            writer.OpenGroup();
            writer.WriteControl("sp");
            writer.OpenGroup();
            writer.WriteControl("sn");
            writer.WriteText(name);
            writer.CloseGroup();
            writer.OpenGroup();
            writer.WriteControl("sv");
            object value = _values[name];
            if (value is ShapeBlip)
                ((ShapeBlip)value).WriteRtf(writer);
            else
                writer.WriteText(FormatValue(value));
            writer.CloseGroup();
            writer.CloseGroup();
        }
    }

    private static string FormatValue(object value)
    {
        if (value is bool)
            return (bool)value ? "1" : "0";
        if (value is Color)
        {
            Color color = (Color)value;
            return ((color.B << 16) | (color.G << 8) | color.R).ToString(CultureInfo.InvariantCulture);
        }
        if (value is float || value is double)
            return ((int)Math.Round(Convert.ToDouble(value) * 20)).ToString(CultureInfo.InvariantCulture);
        if (value is Enum)
            return Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
        if (value is byte[])
            return Encoding.UTF8.GetString((byte[])value);
        if (value is int[,])
        {
            int[,] array = (int[,])value;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "8;{0}", array.GetLength(0));
            for (int i = 0; i < array.GetLength(0); i++)
                sb.AppendFormat(CultureInfo.InvariantCulture, ";({0},{1})", array[i, 0], array[i, 1]);
            return sb.ToString();
        }
        if (value is int[])
        {
            int[] array = (int[])value;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "2;{0}", array.Length);
            foreach (int item in array)
                sb.AppendFormat(CultureInfo.InvariantCulture, ";{0}", item);
            return sb.ToString();
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
    #endregion

    #region reading
    /// <summary>Reads one {\sp} group; the reader is on its \sp control word.</summary>
    internal void ReadRtf(RtfReader reader)
    {
        int depth = reader.Index;
        string name = null;
        string section = null;
        StringBuilder text = new StringBuilder();
        object picture = null;
        while (reader.Read(false, false))
        {
            if (reader.IsGroupEnd)
            {
                if (reader.Index < depth)
                    break;
                continue;
            }
            switch (reader.Kind)
            {
                case TokenKind.Element:
                    if (reader.Name == "sn" || reader.Name == "sv")
                        section = reader.Name;
                    else if (reader.Name == "pict")
                    {
                        reader.Unread();
                        reader.Read(false, false);
                        picture = ShapeBlip.ReadRtf(reader, _owner);
                    }
                    break;
                case TokenKind.Text:
                case TokenKind.Semicolon:
                    if (section == "sn")
                        name = (name ?? string.Empty) + reader.Value;
                    else if (section == "sv")
                        text.Append(reader.Kind == TokenKind.Semicolon ? ";" : reader.Value);
                    break;
            }
        }
        if (name == null)
            return;
        this[name] = picture ?? ParseValue(name, text.ToString());
    }

    private static object ParseValue(string name, string text)
    {
        if (name == "pihlShape" || name == "fillType" || name == "wzName" || name == "wzDescription")
            return text;
        if (name == "pVerticies")
        {
            string[] parts = text.Split(';');
            int count = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
            int[,] array = new int[count, 2];
            for (int i = 0; i < count; i++)
            {
                string[] xy = parts[i + 2].Trim('(', ')').Split(',');
                array[i, 0] = int.Parse(xy[0], CultureInfo.InvariantCulture);
                array[i, 1] = int.Parse(xy[1], CultureInfo.InvariantCulture);
            }
            return array;
        }
        if (name == "pSegmentInfo")
        {
            string[] parts = text.Split(';');
            int count = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
            int[] array = new int[count];
            for (int i = 0; i < count; i++)
                array[i] = int.Parse(parts[i + 2], CultureInfo.InvariantCulture);
            return array;
        }
        int number;
        int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        if (name.EndsWith("Color"))
            return Color.FromArgb(number & 0xFF, (number >> 8) & 0xFF, (number >> 16) & 0xFF);
        if (name == "adjustValue")
            return (float)number;
        if (name.Length > 1 && name[0] == 'f' && char.IsUpper(name[1]) || name.StartsWith("f3D"))
            return number != 0;
        return number;
    }
    #endregion
}
