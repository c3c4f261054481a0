/// <summary>
/// Holds one color as four byte channels and packs it to and from a 32-bit integer, alpha in the
/// top byte and blue in the bottom. The gradient color scale uses Interpolate to blend neighbouring
/// colors.
/// </summary>
internal class ArgbColor
{
    private byte b;
    private byte g;
    private byte r;
    private byte a;

    //0 -255
    public byte A
    {
      get { return a; }
      set { this.a = value; }
    }
    //0-255
    public byte R
    {
        get { return r; }
        set { this.r = value; }
    }
    //0-255
    public byte G
    {
        get { return this.g; }
        set { this.g = value; }
    }
    //0-255
    public byte B
    {
        get { return b; }
        set { b = value; }
    }

    public ArgbColor()
    {
    }

    public ArgbColor(byte r, byte g, byte b, byte a = 1)
    {
        R = r;
        G = g;
        B = b;
        this.A = a;
    }

    public ArgbColor(int color)
    {
        R = (byte)((color >> 16) & 0xff);
        G = (byte)((color >> 8) & 0xff);
        B = (byte)((color) & 0xff);
        A = (byte)((color >> 24) & 0xff);
    }

    public int ToInt()
    {
        // The channels do not overlap, so adding works like OR. An alpha of 128 or more makes the
        // result negative.
        return B + (G << 8) + (R << 16) + (A << 24);
    }

    public static ArgbColor Interpolate(ArgbColor a, ArgbColor b, double bar)
    {
        var alph = a.A + (b.A - a.A) * bar;
        var rr = a.R + (b.R - a.R) * bar;
        var gg = a.G + (b.G - a.G) * bar;
        var bb = a.B + (b.B - a.B) * bar;
        
        // Casting to byte drops the fraction: R going from 0 to 255 at bar 0.5 gives 127.5, stored
        // as 127.
        return new ArgbColor((byte)rr, (byte)gg, (byte)bb, (byte)alph);
    }
}
