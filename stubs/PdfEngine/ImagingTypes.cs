// Stand-in for the imaging, glyph and PostScript types that 009's unused interfaces name; no code of the parts uses their members.
public class BitmapData
{
}

public class Subband
{
}

public class Coordinate
{
}

public class CodeBlockData
{
}

public class GlyphMetrics
{
}

public class FontHandle
{
}

public class FontFace
{
}

public class ResolvedObject
{
}

namespace GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image
{
    public class DataBlk
    {
    }
}

namespace GrapeCity.Documents.PostScript
{
    public enum PsObjectType
    {
    }
}
