/*
 * Stands in for a render engine in chart tests by appending one line of text per call to Calls,
 * which the tests compare with expected strings.
 */
using System.Collections.Generic;
using System.Globalization;
using C1.Chart;

/// <summary>
/// A render engine that writes each call down as a line of text.
/// </summary>
class RecordingEngine : IRenderEngine
{
    public readonly List<string> Calls = new List<string>();

    /// <summary>
    /// The invariant culture keeps '.' as the decimal point, so the expected strings do not depend
    /// on the machine's locale.
    /// </summary>
    static string F(double v)
    {
        return v.ToString(CultureInfo.InvariantCulture);
    }

    public void SetFill(object fill) { Calls.Add("Fill " + fill); }
    /// <summary>
    /// A null stroke is recorded as the word "null".
    /// </summary>
    public void SetStroke(object stroke) { Calls.Add("Stroke " + (stroke ?? "null")); }
    public void SetStrokeThickness(double thickness) { Calls.Add("Thickness " + F(thickness)); }
    /// <summary>
    /// A null rectangle means the clip is removed, and it is recorded as "Clip null".
    /// </summary>
    public void SetClipRect(_Rect? r)
    {
        Calls.Add(r == null ? "Clip null" : "Clip " + F(r.Value.Left) + "," + F(r.Value.Top) + "," + F(r.Value.Width) + "," + F(r.Value.Height));
    }
    /// <summary>
    /// Points are written as x:y pairs in the order given, and ys must be at least as long as xs.
    /// </summary>
    public void DrawLines(double[] xs, double[] ys)
    {
        var pts = new List<string>();
        for (int i = 0; i < xs.Length; i++)
            pts.Add(F(xs[i]) + ":" + F(ys[i]));
        Calls.Add("Lines " + string.Join(" ", pts));
    }
    public void DrawRect(double x, double y, double w, double h)
    {
        Calls.Add("Rect " + F(x) + "," + F(y) + "," + F(w) + "," + F(h));
    }
}
