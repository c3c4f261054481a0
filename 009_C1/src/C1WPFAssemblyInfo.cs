using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;

internal enum SelectionMode
{
    None = 0,
    Single = 1,
    Multiple = 2,
}
internal enum ItemKind
{
    None = 0,
    Text = 1,
    Image = 2,
    Shape = 3,
    Group = 4,
}
[System.Flags]
internal enum PermissionFlags
{
    None = 0,
    Bit0 = 1,
    Bit1 = 2,
    Bit2 = 4,
    Bit3 = 8,
    Bit4 = 16,
    Bits3And4 = 24,
    Bits5To7 = 224,
    Bit8 = 256,
    Bit9 = 512,
    Bit10 = 1024,
    Bit11 = 2048,
    Bit12 = 4096,
    Bit13 = 8192,
    Bit14 = 16384,
    Bit15 = 32768,
    Bits14And15 = 49152,
    Bit16 = 65536,
    Bit17 = 131072,
    Bit18 = 262144,
    Bit19 = 524288,
    Bit20 = 1048576,
    Bit21 = 2097152,
    Bit22 = 4194304,
    Bit23 = 8388608,
    GroupA = 14928127,
    GroupB = 15716351,
    GroupC = 182275,
    GroupD = 183811,
    GroupE = 15532060,
}
[System.Flags]
internal enum AccessFlags : ushort
{
    None = 0,
    Read = 1,
    Write = 2,
    Append = 4,
    Delete = 8,
}
internal enum LevelKind : byte
{
    None = 0,
    Low = 1,
    Medium = 2,
    High = 3,
    Maximum = 4,
}
internal enum ModeKind : byte
{
    None = 0,
    Normal = 1,
    Extended = 2,
    Custom = 3,
}
internal enum FillKind : byte
{
    None = 0,
    Solid = 1,
    Hatch = 2,
    LinearGradient = 3,
    RadialGradient = 4,
    Texture = 5,
}
internal enum AlignKind : byte
{
    Near = 0,
    Center = 1,
    Far = 2,
    Justify = 3,
}
internal enum EdgeKind : byte
{
    None = 0,
    Left = 1,
    Top = 2,
    Right = 3,
    Bottom = 4,
    All = 5,
}
internal enum PhaseKind : int
{
    Idle = 0,
    Measure = 1,
    Arrange = 2,
    Render = 3,
    Complete = 4,
    Canceled = 5,
}
internal enum TrimKind : int
{
    None = 0,
    Character = 1,
    Word = 2,
}
internal enum WrapKind : int
{
    None = 0,
    Word = 1,
    Character = 2,
}
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal enum ScanState : int
{
    Idle = 0,
    Scanning = 1,
}
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal enum SearchFlags : int
{
    None = 0,
    MatchCase = 1,
    WholeWord = 2,
    Backward = 4,
}
internal enum BreakKind : int
{
    None = 0,
    Line = 1,
    Page = 2,
}
internal enum CompressionKind : int
{
    None = 0,
    Fastest = 1,
    Fast = 2,
    Normal = 3,
    Good = 4,
    Better = 5,
    Best = 6,
}
internal enum Orientation : int
{
    Horizontal = 0,
    Large = 1,
}
internal enum Visibility : int
{
    Visible = 0,
    Clockwise = 1,
}
internal enum Direction : int
{
    LeftToRight = 0,
    RightToLeft = 1,
}
internal struct LayoutBox
{
    public Orientation Orientation;
    public System.Drawing.PointF Location;
    public float Baseline;
    public System.Drawing.SizeF Size;
    public Visibility Visibility;
}
internal enum ToggleKind : int
{
    Alternate = 0,
    On = 1,
}
internal enum CursorKind : int
{
    Default = 0,
    Arrow = 1,
    Hand = 2,
    IBeam = 3,
}
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal interface IGlyphMeasurer
{
    GlyphMetrics Measure(C1.WPF.Document.Util.C1Graphics graphics, GrapeCity.Documents.Text.Font font, ushort glyphId);
    GlyphMetrics Measure(C1.WPF.Document.Util.C1Graphics graphics, FontHandle font, ushort glyphId);
    GlyphMetrics Measure(C1.WPF.Document.Util.C1Graphics graphics, FontFace font, ushort glyphId);
}
internal interface IImageSource : System.IDisposable
{
    bool IsEmpty
    {
        get;
    }
    int Width
    {
        get;
    }
    int Height
    {
        get;
    }
    float ScaleX
    {
        get;
    }
    float ScaleY
    {
        get;
    }
    BitmapData AcquireBitmap(out bool owned);
    void ReleaseBitmap(BitmapData bitmap);
}
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal interface IGraphicsHolder
{
    C1.WPF.Document.Util.C1Graphics Graphics
    {
        get;
    }
    void Release();
}
internal interface ITaggable
{
    object Tag
    {
        get;
        set;
    }
}
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal interface IDeferredList : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
{
    bool IsDeferred
    {
        get;
        set;
    }
    void Flush();
    void Commit();
}
internal enum PaintMode : int
{
    a = 0,
    b = 1,
    c = 2,
}
internal enum FillRule : int
{
    WhiteIsZero = 0,
    BlackIsZero = 1,
    Rgb = 2,
    Palette = 3,
    TransparencyMask = 4,
    Unknown = 65535,
}
internal enum ErrorCode : int
{
    Unknown = 0,
    None = 1,
    CcittRle = 2,
    CcittFax3 = 3,
    CcittFax4 = 4,
    Lzw = 5,
    Deflate = 8,
    PackBits = 32773,
}
internal delegate void RefAction<T>(ref T value) where T : struct;
internal delegate int ComparisonFunc<T>(in T x, in T y) where T : struct;
internal interface IStructComparer<T> where T : struct
{
    int Compare(in T x, in T y);
}
internal delegate void Transformer<TInput, TOutput>(in TInput input, out TOutput output) where TInput : struct where TOutput : struct;
internal delegate bool StructPredicate<T>(in T value) where T : struct;
internal enum ImageKind : int
{
    Unknown = 0,
    Bitmap = 1,
    Vector = 2,
    Metafile = 3,
}
internal enum SpanKind : int
{
    Text = 0,
    Inline = 1,
    Break = 2,
}
internal interface IFontCollection : global::System.Collections.Generic.IList<GrapeCity.Documents.Text.Font>, global::System.Collections.Generic.ICollection<GrapeCity.Documents.Text.Font>, global::System.Collections.Generic.IEnumerable<GrapeCity.Documents.Text.Font>, global::System.Collections.IEnumerable
{
    GrapeCity.Documents.Text.Font DefaultFont
    {
        get;
        set;
    }
    global::GrapeCity.Documents.Text.Font[] GetFallbackFonts();
    void AppendFallbackFonts(params global::GrapeCity.Documents.Text.Font[] fonts);
    void RemoveFallbackFonts(params global::GrapeCity.Documents.Text.Font[] fonts);
    void ClearFallbackFonts();
    global::System.String[] GetFallbackFontFamilies();
    void AppendFallbackFontFamilies(params global::System.String[] familyNames);
    void RemoveFallbackFontFamilies(params global::System.String[] familyNames);
    void ClearFallbackFontFamilies();
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    global::GrapeCity.Documents.Text.Font[] GetEudcFonts();
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void AppendEudcFonts(params global::GrapeCity.Documents.Text.Font[] fonts);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void RemoveEudcFonts(params global::GrapeCity.Documents.Text.Font[] fonts);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void ClearEudcFonts();
    global::GrapeCity.Documents.Text.Font FindFullName(global::System.String fullName);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    global::GrapeCity.Documents.Text.Font FindFullName(global::System.String fullName, global::System.String secondaryName);
    global::GrapeCity.Documents.Text.Font FindFamilyName(global::System.String familyName, global::System.Boolean bold = false, global::System.Boolean italic = false);
    global::GrapeCity.Documents.Text.Font FindFamilyName(global::System.String[] familyNames, global::System.Boolean bold = false, global::System.Boolean italic = false);
    global::GrapeCity.Documents.Text.Font FindFileName(global::System.String fileName);
    global::GrapeCity.Documents.Text.Font FindFontPath(global::System.String fontPath);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    global::GrapeCity.Documents.Text.Font FindEudcByFontPath(global::System.String fontPath);
    global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> SelectByFullName(global::System.String fullName);
    void SelectByFullName(global::System.String fullName, global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> result);
    global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> SelectByFamilyName(global::System.String familyName);
    void SelectByFamilyName(global::System.String familyName, global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> result);
    global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> SelectByTypographicFamilyName(global::System.String familyName);
    void SelectByTypographicFamilyName(global::System.String familyName, global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> result);
    global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> SelectByFileName(global::System.String fileName);
    void SelectByFileName(global::System.String fileName, global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> result);
    global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> SelectByFontPath(global::System.String fontPath);
    void SelectByFontPath(global::System.String fontPath, global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> result);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> SelectEudcByFontPath(global::System.String fontPath);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void SelectEudcByFontPath(global::System.String fontPath, global::System.Collections.Generic.List<GrapeCity.Documents.Text.Font> result);
    global::GrapeCity.Documents.Text.Font ChooseFallbackFont(global::System.Int32 codePoint, global::GrapeCity.Documents.Text.Font font, global::System.Boolean bold, global::System.Boolean italic, global::System.Boolean useEudc = false, global::System.Boolean useSystem = false, global::System.Boolean strict = false);
}
internal enum CharacterCode : byte
{
    Code0 = 0,
    Code1 = 1,
    Code2 = 2,
    Code3 = 3,
    Code4 = 4,
    Code5 = 5,
    Code6 = 6,
    Code7 = 7,
    Code8 = 8,
    Code9 = 9,
    Code10 = 10,
    Code11 = 11,
    Code12 = 12,
    Code13 = 13,
    Code14 = 14,
    Code15 = 15,
    Code16 = 16,
    Code17 = 17,
    Code18 = 18,
    Code19 = 19,
    Code20 = 20,
    Code21 = 21,
    Code22 = 22,
    Code23 = 23,
    Code24 = 24,
    Code25 = 25,
    Code26 = 26,
    Code27 = 27,
    Code28 = 28,
    Code29 = 29,
    Code30 = 30,
    Code31 = 31,
    Code32 = 32,
    Code33 = 33,
    Code34 = 34,
    Code35 = 35,
    Code36 = 36,
    Code37 = 37,
    Code38 = 38,
    Code39 = 39,
    Code40 = 40,
    Code41 = 41,
    Code42 = 42,
    Code43 = 43,
    Code44 = 44,
    Code45 = 45,
    Code46 = 46,
    Code47 = 47,
    Code48 = 48,
    Code49 = 49,
    Code50 = 50,
    Code51 = 51,
    Code52 = 52,
    Code53 = 53,
    Code54 = 54,
    Code55 = 55,
    Code56 = 56,
    Code57 = 57,
    Code58 = 58,
    Code59 = 59,
    Code60 = 60,
    Code61 = 61,
    Code62 = 62,
    Code63 = 63,
    Code64 = 64,
    Code65 = 65,
    Code66 = 66,
    Code67 = 67,
    Code68 = 68,
    Code69 = 69,
    Code70 = 70,
    Code71 = 71,
    Code72 = 72,
    Code73 = 73,
    Code74 = 74,
    Code75 = 75,
    Code76 = 76,
    Code77 = 77,
    Code78 = 78,
    Code79 = 79,
    Code80 = 80,
    Code81 = 81,
    Code82 = 82,
    Code83 = 83,
    Code84 = 84,
    Code85 = 85,
    Code86 = 86,
    Code87 = 87,
    Code88 = 88,
    Code89 = 89,
    Code90 = 90,
    Code91 = 91,
    Code92 = 92,
    Code93 = 93,
    Code94 = 94,
    Code95 = 95,
    Code96 = 96,
    Code97 = 97,
    Code98 = 98,
    Code99 = 99,
    Code100 = 100,
    Code101 = 101,
}
internal enum SortOrder : int
{
    None = 0,
    Ascending = 1,
    Descending = 2,
}
internal enum StyleFlag : int
{
    Regular = 0,
    Bold = 1,
    Italic = 2,
    BoldItalic = 3,
}
internal enum TabKind : int
{
    Left = 0,
    Center = 1,
    Right = 2,
    Decimal = 3,
}
internal enum ViewMode : int
{
    Single = 0,
    Continuous = 1,
    Facing = 2,
    FacingContinuous = 3,
    Thumbnails = 4,
}
internal enum FilterKind : int
{
    None = 0,
    NewSubfileType = 254,
    SubfileType = 255,
    ImageWidth = 256,
    ImageLength = 257,
    BitsPerSample = 258,
    Compression = 259,
    PhotometricInterpretation = 262,
    Thresholding = 263,
    CellWidth = 264,
    CellLength = 265,
    FillOrder = 266,
    DocumentName = 269,
    ImageDescription = 270,
    Make = 271,
    Model = 272,
    StripOffsets = 273,
    Orientation = 274,
    SamplesPerPixel = 277,
    RowsPerStrip = 278,
    StripByteCounts = 279,
    MinSampleValue = 280,
    MaxSampleValue = 281,
    XResolution = 282,
    YResolution = 283,
    PlanarConfiguration = 284,
    PageName = 285,
    XPosition = 286,
    YPosition = 287,
    FreeOffsets = 288,
    FreeByteCounts = 289,
    GrayResponseUnit = 290,
    GrayResponseCurve = 291,
    T4Options = 292,
    T6Options = 293,
    ResolutionUnit = 296,
    PageNumber = 297,
    TransferFunction = 301,
    Software = 305,
    DateTime = 306,
    Artist = 315,
    HostComputer = 316,
    Predictor = 317,
    WhitePoint = 318,
    PrimaryChromaticities = 319,
    ColorMap = 320,
    HalftoneHints = 321,
    TileWidth = 322,
    TileLength = 323,
    TileOffsets = 324,
    TileByteCounts = 325,
    BadFaxLines = 326,
    CleanFaxData = 327,
    ConsecutiveBadFaxLines = 328,
    SubIfds = 330,
    InkSet = 332,
    InkNames = 333,
    NumberOfInks = 334,
    DotRange = 336,
    TargetPrinter = 337,
    ExtraSamples = 338,
    SampleFormat = 339,
    SMinSampleValue = 340,
    SMaxSampleValue = 341,
    TransferRange = 342,
    ClipPath = 343,
    XClipPathUnits = 344,
    YClipPathUnits = 345,
    Indexed = 346,
    JpegTables = 347,
    OpiProxy = 351,
    GlobalParametersIfd = 400,
    ProfileType = 401,
    FaxProfile = 402,
    CodingMethods = 403,
    VersionYear = 404,
    ModeNumber = 405,
    Decode = 433,
    DefaultImageColor = 434,
    T82Options = 435,
    JpegProc = 512,
    JpegInterchangeFormat = 513,
    JpegInterchangeFormatLength = 514,
    JpegRestartInterval = 515,
    JpegLosslessPredictors = 517,
    JpegPointTransforms = 518,
    JpegQTables = 519,
    JpegDCTables = 520,
    JpegACTables = 521,
    YCbCrCoefficients = 529,
    YCbCrSubSampling = 530,
    YCbCrPositioning = 531,
    ReferenceBlackWhite = 532,
    StripRowCounts = 559,
    Xmp = 700,
    ImageId = 32781,
    Copyright = 33432,
    ExifIfd = 34665,
    IccProfile = 34675,
    ImageLayer = 34732,
    GpsIfd = 34853,
}
internal interface IPointCollector
{
    global::System.Drawing.PointF Location
    {
        get;
    }
    void AddPoints(global::System.Collections.Generic.List<global::System.Drawing.PointF> points, Matrix transform);
    void AddPoints(global::System.Collections.Generic.List<global::System.Drawing.PointF> points);
}
internal interface IBoundedPath
{
    bool IsClosed
    {
        get;
    }
    Matrix Transform
    {
        get;
        set;
    }
    int Count
    {
        get;
    }
    IBoundedPath Clone();
    void Flatten();
    bool Prepare(Matrix transform);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    bool Prepare();
    global::System.Drawing.PointF[] Points
    {
        get;
    }
    float Left
    {
        get;
    }
    float Top
    {
        get;
    }
    float Right
    {
        get;
    }
    float Bottom
    {
        get;
    }
}
internal enum ShapeFlags : int
{
    None = 0,
    Stroke = 1,
    Fill = 2,
    Clip = 4,
}
internal interface IValueSupplier<out T> where T : class
{
    T Supply();
}
internal interface IChainable
{
    IChainable Chain();
}
internal static class JpegMarkers
{
    internal static class Markers
    {
        internal const global::System.Byte Prefix = 255;
        internal const global::System.UInt16 StartOfImage = 65496;
        internal const global::System.UInt16 EndOfImage = 65497;
        internal const global::System.UInt16 App0 = 65504;
        internal const global::System.UInt16 App1 = 65505;
        internal const global::System.UInt16 App2 = 65506;
        internal const global::System.UInt16 App3 = 65507;
        internal const global::System.UInt16 App4 = 65508;
        internal const global::System.UInt16 App5 = 65509;
        internal const global::System.UInt16 App6 = 65510;
        internal const global::System.UInt16 App7 = 65511;
        internal const global::System.UInt16 App8 = 65512;
        internal const global::System.UInt16 App9 = 65513;
        internal const global::System.UInt16 App10 = 65514;
        internal const global::System.UInt16 App11 = 65515;
        internal const global::System.UInt16 App12 = 65516;
        internal const global::System.UInt16 App13 = 65517;
        internal const global::System.UInt16 App14 = 65518;
        internal const global::System.UInt16 App15 = 65519;
        internal const global::System.UInt16 Comment = 65534;
        internal const global::System.UInt16 QuantTable = 65499;
        internal const global::System.UInt16 StartOfFrame0 = 65472;
        internal const global::System.UInt16 StartOfFrame1 = 65473;
        internal const global::System.UInt16 StartOfFrame2 = 65474;
        internal const global::System.UInt16 HuffmanTable = 65476;
        internal const global::System.UInt16 RestartInterval = 65501;
        internal const global::System.UInt16 StartOfScan = 65498;
        internal const global::System.UInt16 Restart0 = 65488;
        internal const global::System.UInt16 Restart7 = 65495;
        internal static class JfifId
        {
            internal const global::System.Byte LetterJ = 74;
            internal const global::System.Byte LetterF = 70;
            internal const global::System.Byte LetterI = 73;
            internal const global::System.Byte Terminator = 0;
        }
        internal static class AdobeId
        {
            internal const global::System.Byte LetterA = 65;
            internal const global::System.Byte LetterD = 100;
            internal const global::System.Byte LetterO = 111;
            internal const global::System.Byte LetterB = 98;
            internal const global::System.Byte LetterE = 101;
            internal const global::System.Byte TransformUnknown = 0;
            internal const global::System.Byte TransformYCbCr = 1;
            internal const global::System.Byte TransformYcck = 2;
        }
        internal static class ExifId
        {
            internal const global::System.Byte LetterE = 69;
            internal const global::System.Byte LetterX = 120;
            internal const global::System.Byte LetterI = 105;
            internal const global::System.Byte LetterF = 102;
            internal const global::System.Byte Terminator = 0;
        }
        internal static class IccId
        {
            internal const global::System.Byte LetterI = 73;
            internal const global::System.Byte LetterC = 67;
            internal const global::System.Byte Underscore = 95;
            internal const global::System.Byte LetterP = 80;
            internal const global::System.Byte LetterR = 82;
            internal const global::System.Byte LetterO = 79;
            internal const global::System.Byte LetterF = 70;
            internal const global::System.Byte LetterL = 76;
            internal const global::System.Byte LetterE = 69;
            internal const global::System.Byte Terminator = 0;
        }
    }
}
internal delegate bool HitTestCallback<T>(T item, global::System.Double x, global::System.Double y) where T : class;
internal enum QualityLevel : byte
{
    Low = 0,
    Medium = 1,
    High = 2,
    Highest = 3,
}
internal interface INameSet
{
    global::System.String Name
    {
        get;
    }
    global::System.String FullName
    {
        get;
    }
    global::System.Collections.Generic.IEnumerable<System.String> Aliases
    {
        get;
    }
    global::System.Collections.Generic.IEnumerable<System.String> Variants
    {
        get;
    }
}
internal interface INamedSource<out TValue> : INameSet where TValue : class
{
    TValue GetValue();
}
internal interface IPairedSource<out TValue, out TSecondary> : INamedSource<TValue>, INameSet where TValue : class where TSecondary : class
{
    TSecondary GetSecondary();
}
internal static class SignCodes
{
    public const global::System.Int32 Zero = 0;
    public const global::System.Int32 Positive = 1;
    public const global::System.Int32 Negative = -1;
}
internal static class ModeCodes
{
    public const global::System.Int32 Default = 0;
    public const global::System.Int32 Alternate = 1;
    public const global::System.Int32 Extended = 2;
}
internal interface IWaveletCapabilities
{
    global::System.Int32 getAnLowNegSupport();
    global::System.Int32 getAnLowPosSupport();
    global::System.Int32 getAnHighNegSupport();
    global::System.Int32 getAnHighPosSupport();
    global::System.Int32 getSynLowNegSupport();
    global::System.Int32 getSynLowPosSupport();
    global::System.Int32 getSynHighNegSupport();
    global::System.Int32 getSynHighPosSupport();
    global::System.Int32 getImplType();
    global::System.Int32 getDataType();
    global::System.Boolean isReversible();
    global::System.Boolean isSameAsFullWT(global::System.Int32 tailoring, global::System.Int32 levels, global::System.Int32 component);
}
internal static class TileFlags
{
    public const global::System.Int32 None = 0;
    public const global::System.Int32 Offset = 2;
}
internal interface IDecodeFilter : IFilterBankBase
{
    global::System.Boolean Accepts(global::System.Int32 tileIndex, global::System.Int32 component);
    global::System.Int32 Offset(global::System.Int32 component);
}
internal interface IWaveletStage : IBandCounts, IWaveletBase
{
    global::System.Int32 Forward(global::System.Int32 component);
    global::System.Int32 Inverse(global::System.Int32 component);
    global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk Analyze(global::System.Int32 component, global::System.Int32 row, global::System.Int32 column, Subband subband, global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk block);
    global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk Synthesize(global::System.Int32 component, global::System.Int32 row, global::System.Int32 column, Subband subband, global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk block);
}
internal interface IFilterStage : IDecodeFilter, IFilterBankBase
{
    void SetLevel(global::System.Int32 level);
}
internal interface IBandCounts : IWaveletBase
{
    global::System.Int32 LowPassCount();
    global::System.Int32 HighPassCount();
}
internal interface IWaveletBase
{
    global::System.Int32 GetLowOffset(global::System.Int32 level);
    global::System.Int32 GetHighOffset(global::System.Int32 level);
    global::System.Int32 GetWidth();
    global::System.Int32 GetHeight();
    global::System.Int32 Shift(global::System.Int32 component);
    global::System.Int32 Scale(global::System.Int32 component);
    global::System.Int32 GetLevels();
    global::System.Int32 GetTileX(global::System.Int32 component);
    global::System.Int32 GetTileY(global::System.Int32 component);
    global::System.Int32 SetTile(global::System.Int32 tileIndex, global::System.Int32 component, global::System.Int32 resolution);
    global::System.Int32 SetComponent(global::System.Int32 tileIndex, global::System.Int32 component, global::System.Int32 resolution);
    global::System.Int32 GetRegion(global::System.Int32 tileIndex, global::System.Int32 component);
    global::System.Int32 GetPosition(global::System.Int32 tileIndex, global::System.Int32 component);
    void SetDimensions(global::System.Int32 x, global::System.Int32 y);
    void Reset();
    Coordinate GetSubband(Coordinate coordinate);
    global::System.Int32 GetComponents();
    global::System.Int32 GetSize(global::System.Int32 tileIndex, global::System.Int32 component);
    global::System.Int32 GetOrigin(global::System.Int32 tileIndex, global::System.Int32 component);
    global::System.Int32 GetStride(global::System.Int32 component);
    global::System.Int32 GetDepth(global::System.Int32 component);
    global::System.Int32 GetBitDepth();
    global::System.Int32 GetPrecision();
    Coordinate GetTileCount(Coordinate coordinate);
    global::System.Int32 GetTileCount();
    Subband GetBlock(global::System.Int32 tileIndex, global::System.Int32 component);
}
[System.Flags]
internal enum PrintOptions : int
{
    RandomPixelOrder = 1,
    TopDownLeftRight = 2,
    CompleteScanLines = 4,
    SinglePass = 8,
    SingleFrame = 16,
}
internal enum DisplayMode : int
{
    Error = 1,
    SingleFrameDone = 2,
    StaticImageDone = 3,
    Aborted = 4,
}
internal interface IDrawContext
{
    void Resize(System.Int32 width, System.Int32 height);
    void ApplyProperties(System.Collections.Generic.Dictionary<System.Object, System.Object> properties);
    void SetOptions(PrintOptions options);
    void SetPixels(System.Int32 x, System.Int32 y, System.Int32 width, System.Int32 height, System.Byte[] pixels, System.Int32 offset, System.Int32 scanSize);
    void SetPixels(System.Int32 x, System.Int32 y, System.Int32 width, System.Int32 height, System.Int32[] pixels, System.Int32 offset, System.Int32 scanSize);
    void SetMode(DisplayMode mode);
}
internal interface IDrawSession
{
    void Attach(IDrawContext context);
    bool TryDetach(IDrawContext context);
    void Begin(IDrawContext context);
    void End(IDrawContext context);
    void Flush(IDrawContext context);
}
internal static class CodingStyle
{
    public const global::System.Int32 Default = 0;
    public const global::System.Int32 Simple = 1;
    public const global::System.Int32 Standard = 2;
    public const global::System.Int32 Extended = 3;
}
internal interface IMetadataWriter
{
    void WriteHeader(System.Int32 level, System.String text);
    void WriteText(System.String text, System.Int32 start, System.Int32 length);
    void Finish();
}
internal interface IRecordWriter
{
    void WriteEntry(System.Int32 severity, System.Int32 code, System.String message);
    void WriteField(System.Int32 code, System.String value);
    void Close();
}
internal interface IWaveletAnalyzer : IBandCounts, IWaveletBase
{
    global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk Analyze(global::System.Int32 component, global::System.Int32 row, global::System.Int32 column, Subband subband, global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk block);
    global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk Synthesize(global::System.Int32 component, global::System.Int32 row, global::System.Int32 column, Subband subband, global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk block);
}
internal interface ILiftingFilter : IFilterBankBase
{
    global::System.Int32 GetStep(global::System.Int32 level);
    global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk Lift(global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk block, global::System.Int32 level);
    global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk Unlift(global::GrapeCity.Documents.Imaging.jpeg.jj2000.j2k.image.DataBlk block, global::System.Int32 level);
}
internal interface IFilterBankBase
{
    global::System.Int32 GetTileWidth();
    global::System.Int32 GetTileHeight();
    global::System.Int32 GetNominalTileWidth();
    global::System.Int32 GetNominalTileHeight();
    global::System.Int32 GetImageWidth();
    global::System.Int32 GetImageHeight();
    global::System.Int32 GetComponentCount();
    global::System.Int32 GetSubsamplingX(global::System.Int32 component);
    global::System.Int32 GetSubsamplingY(global::System.Int32 component);
    global::System.Int32 GetTileComponentWidth(global::System.Int32 tileIndex, global::System.Int32 component);
    global::System.Int32 GetTileComponentHeight(global::System.Int32 tileIndex, global::System.Int32 component);
    global::System.Int32 GetComponentImageWidth(global::System.Int32 component);
    global::System.Int32 GetComponentImageHeight(global::System.Int32 component);
    global::System.Int32 GetRangeBits(global::System.Int32 component);
    void SetTile(global::System.Int32 x, global::System.Int32 y);
    void NextTile();
    Coordinate GetTile(Coordinate coordinate);
    global::System.Int32 GetTileIndex();
    global::System.Int32 GetTilingOriginX();
    global::System.Int32 GetTilingOriginY();
    global::System.Int32 GetComponentOriginX(global::System.Int32 component);
    global::System.Int32 GetComponentOriginY(global::System.Int32 component);
    global::System.Int32 GetImageOriginX();
    global::System.Int32 GetImageOriginY();
    Coordinate GetTileCount(Coordinate coordinate);
    global::System.Int32 GetTileCount();
}
internal static class BoxTypes
{
    public const global::System.Int32 Jp2Signature = 1783636000;
    public const global::System.Int32 FileType = 1718909296;
    public const global::System.Int32 Jp2Header = 1785737832;
    public const global::System.Int32 ContiguousCodestream = 1785737827;
    public const global::System.Int32 IntellectualProperty = 1685074537;
    public const global::System.Int32 Xml = 2020437024;
    public const global::System.Int32 Uuid = 1970628964;
    public const global::System.Int32 UuidInfo = 1969843814;
    public const global::System.Int32 ImageHeader = 1768449138;
    public const global::System.Int32 BitsPerComponent = 1651532643;
    public const global::System.Int32 ColorSpecification = 1668246642;
    public const global::System.Int32 Palette = 1885564018;
    public const global::System.Int32 ComponentMapping = 1668112752;
    public const global::System.Int32 ChannelDefinition = 1667523942;
    public const global::System.Int32 Resolution = 1919251232;
    public const global::System.Int32 CaptureResolution = 1919251299;
    public const global::System.Int32 DefaultDisplayResolution = 1919251300;
    public const global::System.Int32 UuidList = 1969451892;
    public const global::System.Int32 Url = 1970433056;
    public const global::System.Int32 ImageHeaderVersion = 256;
    public const global::System.Int32 CompressionType = 7;
    public const global::System.Int32 UnknownColorspace = 1;
    public const global::System.Int32 IntellectualPropertyFlag = 0;
    public const global::System.Int32 ColorMethod = 1;
    public const global::System.Int32 ColorPrecedence = 0;
    public const global::System.Int32 ColorApproximation = 0;
    public const global::System.Int32 SrgbColorspace = 16;
    public const global::System.Int32 GreyColorspace = 17;
    public const global::System.Int32 Jp2Brand = 1785737760;
}
internal static class TileParams
{
    public const global::System.Int32 Bypass = 1;
    public const global::System.Int32 ResetMq = 2;
    public const global::System.Int32 TerminatePass = 4;
    public const global::System.Int32 VerticalStripeCausal = 8;
    public const global::System.Int32 PredictableTermination = 16;
    public const global::System.Int32 SegmentationSymbols = 32;
    public const global::System.Int32 MinBlockDimension = 4;
    public const global::System.Int32 MaxBlockDimension = 1024;
    public const global::System.Int32 MaxBlockArea = 4096;
    public const global::System.Int32 StripeHeight = 4;
    public const global::System.Int32 PassCount = 3;
    public const global::System.Int32 NonBypassPlanes = 4;
    public const global::System.Int32 EmptyPassesPerPlane = 2;
    public const global::System.Int32 FirstBypassPass = 10;
}
internal interface ITileSynthesizer : IBandCounts, IWaveletBase
{
    CodeBlockData Synthesize(global::System.Int32 component, global::System.Int32 row, global::System.Int32 column, Subband subband, global::System.Int32 width, global::System.Int32 height, CodeBlockData block);
}
internal static class CodeTable
{
    public const global::System.Int16 StartOfCodestream = -177;
    public const global::System.Int16 StartOfTile = -112;
    public const global::System.Int16 StartOfData = -109;
    public const global::System.Int16 EndOfCodestream = -39;
    public const global::System.Int16 ImageAndTileSize = -175;
    public const global::System.Int32 RsizBaseline = 0;
    public const global::System.Int32 RsizErrorResilience = 1;
    public const global::System.Int32 RsizRoi = 2;
    public const global::System.Int32 SsizDepthBits = 7;
    public const global::System.Int32 MaxComponentBitDepth = 38;
    public const global::System.Int16 CodingStyleDefault = -174;
    public const global::System.Int16 CodingStyleComponent = -173;
    public const global::System.Int32 PrecinctPartition = 1;
    public const global::System.Int32 UseStartOfPacket = 2;
    public const global::System.Int32 UseEndOfPacketHeader = 4;
    public const global::System.Int32 HorizontalBlockPartition = 8;
    public const global::System.Int32 VerticalBlockPartition = 16;
    public const global::System.Int32 DefaultPrecinctSize = 65535;
    public const global::System.Int16 RegionOfInterest = -162;
    public const global::System.Int32 ImplicitRegion = 0;
    public const global::System.Int16 QuantizationDefault = -164;
    public const global::System.Int16 QuantizationComponent = -163;
    public const global::System.Int32 GuardBitsShift = 5;
    public const global::System.Int32 GuardBitsMask = 7;
    public const global::System.Int32 NoQuantization = 0;
    public const global::System.Int32 ScalarDerived = 1;
    public const global::System.Int32 ScalarExpounded = 2;
    public const global::System.Int32 ExponentShift = 3;
    public const global::System.Int32 ExponentMask = 31;
    public const global::System.Int32 ErrorResilienceStartOfPacket = 1;
    public const global::System.Int32 ErrorResilienceSegmentSymbols = 2;
    public const global::System.Int16 ProgressionOrderChange = -161;
    public const global::System.Int16 TilePartLengths = -171;
    public const global::System.Int16 PacketLengthMain = -169;
    public const global::System.Int16 PacketLengthTile = -168;
    public const global::System.Int16 PackedHeadersMain = -160;
    public const global::System.Int16 PackedHeadersTile = -159;
    public const global::System.Int32 MaxPacketLengthTile = 65535;
    public const global::System.Int32 MaxPackedHeadersMain = 65535;
    public const global::System.Int16 StartOfPacket = -111;
    public const global::System.Int16 StartOfPacketLength = 6;
    public const global::System.Int16 EndOfPacketHeader = -110;
    public const global::System.Int16 EndOfPacketHeaderLength = 2;
    public const global::System.Int16 ComponentRegistration = -157;
    public const global::System.Int16 CommentMarker = -156;
    public const global::System.Int16 GeneralUseComment = 1;
}
internal static class DecoderFlags
{
    public const global::System.Int32 Bypass = 1;
    public const global::System.Int32 ResetMq = 2;
    public const global::System.Int32 TerminatePass = 4;
    public const global::System.Int32 VerticalStripeCausal = 8;
    public const global::System.Int32 PredictableTermination = 16;
    public const global::System.Int32 SegmentationSymbols = 32;
    public const global::System.Int32 MinBlockDimension = 4;
    public const global::System.Int32 MaxBlockDimension = 1024;
    public const global::System.Int32 MaxBlockArea = 4096;
    public const global::System.Int32 StripeHeight = 4;
    public const global::System.Int32 PassCount = 3;
    public const global::System.Int32 NonBypassPlanes = 4;
    public const global::System.Int32 EmptyPassesPerPlane = 2;
    public const global::System.Int32 FirstBypassPass = 10;
}
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal interface ITextSearchable
{
    global::C1.WPF.Document.RenderFragment Fragment
    {
        get;
    }
    bool HasText(global::C1.WPF.Document.Util.IC1TextMeasurementContext context);
    global::C1.WPF.Document.C1DocumentTextPosition GetNearestTextPosition(global::C1.WPF.Document.Util.IC1TextMeasurementContext context, global::System.Windows.Point point, global::System.Double horizontalTolerance, global::System.Double verticalTolerance);
    global::System.Object FindText(global::C1.WPF.Document.Util.IC1TextMeasurementContext context, global::C1.WPF.Document.C1FindTextParams findParams, global::C1.WPF.Document.FindTextCallback callback);
    global::C1.WPF.Document.C1DocumentRange GetRange(global::C1.WPF.Document.C1DocumentTextPosition start, global::C1.WPF.Document.C1DocumentTextPosition end, global::C1.WPF.Document.Util.IC1TextMeasurementContext context);
    global::C1.WPF.Document.C1DocumentRange GetWordRange(global::C1.WPF.Document.C1DocumentTextPosition position, global::C1.WPF.Document.Util.IC1TextMeasurementContext context);
    void BuildSelection(global::C1.WPF.Document.Util.IC1TextSelectionBuilder builder);
    void ExtendSelection(global::C1.WPF.Document.Util.IC1TextSelectionBuilder builder);
}
internal enum LockState : int
{
    Unlocked = 0,
    Locked = 1,
    ReadOnly = 2,
}
internal enum Stage : int
{
    Initial = 0,
    Running = 1,
    Complete = 2,
}
internal enum VisibilityState : int
{
    Hidden = 0,
    Visible = 1,
}
internal static class ReferenceRoles
{
    public const global::System.String Source = "Source";
    public const global::System.String Data = "Data";
    public const global::System.String Alternative = "Alternative";
    public const global::System.String Supplement = "Supplement";
    public const global::System.String Unspecified = "Unspecified";
}
internal interface IResolver
{
    ResolvedObject Resolve(System.String name);
}
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal interface IContextHolder
{
    DocumentContext Owner
    {
        get;
    }
}
internal interface ICompositor : IImageSource
{
    bool IsReadOnly
    {
        get;
    }
    bool IsTransparent
    {
        get;
    }
    BitmapData Blend(global::System.Drawing.Color foreground, global::System.Drawing.Color background);
    object Clone();
}
internal interface IAlphaCompositor : ICompositor
{
    BitmapData Blend(global::System.Drawing.Color foreground, global::System.Drawing.Color background, out bool opaque);
}
internal enum ResampleMode : int
{
    Nearest = 0,
    Linear = 1,
    Cubic = 2,
}
internal enum ChannelLayout : int
{
    Unknown = 0,
    Mono = 1,
    Stereo = 2,
    ThreeChannel = 3,
    Quad = 4,
    FiveChannel = 5,
    SixChannel = 6,
}
internal enum TrackKind : int
{
    Audio = 0,
    Video = 1,
    Subtitle = 2,
}
internal static class AudioEncodings
{
    public const global::System.String Raw = "Raw";
    public const global::System.String Signed = "Signed";
    public const global::System.String MuLaw = "muLaw";
    public const global::System.String ALaw = "ALaw";
}
internal interface IMediaSource : global::System.IDisposable
{
    global::System.String Name
    {
        get;
    }
    IPageContent Format
    {
        get;
    }
    global::System.IO.Stream Content
    {
        get;
    }
}
internal interface IMediaOpener
{
    IMediaSource OpenMedia();
    global::System.IO.Stream GetStream();
}
