internal partial class SurrogateClassifier
{
    /// <summary>
    /// Each constant's value equals its numeric suffix, from Code0 = 0 up to Code35 = 0x23 = 35.
    /// </summary>
    public const byte Code0 = 0x0;
    public const byte Code1 = 0x1;
    public const byte Code2 = 0x2;
    public const byte Code3 = 0x3;
    public const byte Code4 = 0x4;
    public const byte Code5 = 0x5;
    public const byte Code6 = 0x6;
    public const byte Code7 = 0x7;
    public const byte Code8 = 0x8;
    public const byte Code9 = 0x9;
    public const byte Code10 = 0xa;
    public const byte Code11 = 0xb;
    public const byte Code12 = 0xc;
    public const byte Code13 = 0xd;
    public const byte Code14 = 0xe;
    public const byte Code15 = 0xf;
    public const byte Code16 = 0x10;
    public const byte Code17 = 0x11;
    public const byte Code18 = 0x12;
    public const byte Code19 = 0x13;
    public const byte Code20 = 0x14;
    public const byte Code21 = 0x15;
    public const byte Code22 = 0x16;
    public const byte Code23 = 0x17;
    public const byte Code24 = 0x18;
    public const byte Code25 = 0x19;
    public const byte Code26 = 0x1a;
    public const byte Code27 = 0x1b;
    public const byte Code28 = 0x1c;
    public const byte Code29 = 0x1d;
    public const byte Code30 = 0x1e;
    public const byte Code31 = 0x1f;
    public const byte Code32 = 0x20;
    public const byte Code33 = 0x21;
    public const byte Code34 = 0x22;
    public const byte Code35 = 0x23;
    /// <summary>
    /// Classifies a single UTF-16 code unit by range alone, so it says nothing about whether a high
    /// surrogate is actually followed by a low one.
    /// </summary>
    public static SurrogateKind ClassifySurrogate(char ch)
    {
        if (ch >= 0xd800 && ch <= 0xdfff)
        {
            if (ch <= 0xdbff)
            {
                return SurrogateKind.HighSurrogate;
            }
            else
            {
                return SurrogateKind.LowSurrogate;
            }
        }
        return SurrogateKind.Ordinary;
    }
}
