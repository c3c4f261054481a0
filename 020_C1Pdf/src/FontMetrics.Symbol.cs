/*
 * Builds a font-metrics object named "Symbol" and fills its glyph dictionary with one entry per
 * glyph name, each carrying an integer width. A local helper closes over that dictionary, so every
 * call adds directly to the returned object. The method keeps no static state: each call builds a
 * fresh object and a fresh set of entries. Lookups by glyph name then go through the dictionary,
 * so the order of the calls below does not affect what a caller finds.
 */
using System;
using System.Collections.Generic;

internal partial class FontMetrics
{
    /// <summary>
    /// Static and private, so callers inside the partial class decide when to build it and whether
    /// to cache the result; nothing here stores it.
    /// </summary>
    private static FontMetrics CreateSymbolFontMetrics()
    {
        FontMetrics metrics = new FontMetrics();
        // The name is fixed text; whatever selects this font by name must use exactly this
        // spelling.
        metrics.name = "Symbol";

        // This local is the same dictionary object as metrics.entries, not a copy, so additions
        // through it are visible on metrics; it must already be non-null here or the first Add
        // throws.
        Dictionary<string, GlyphMetric> glyphs = metrics.entries;
        // The helper keeps the long table below to one short call per glyph, with the label first
        // and the width second.
        Action<string, int> add = (label, width) =>
        {
            GlyphMetric glyph = new GlyphMetric();
            glyph.Label = label;
            // The width goes into the field named Count; readers of GlyphMetric must take Count as
            // this width.
            glyph.Count = width;
            // Dictionary.Add throws ArgumentException on a repeated key, so every label in the
            // table must be unique or the whole method fails before returning.
            glyphs.Add(label, glyph);
        };

        add("space", 250);
        add("exclam", 333);
        add("universal", 713);
        add("numbersign", 500);
        add("existential", 549);
        add("percent", 833);
        add("ampersand", 778);
        add("suchthat", 439);
        add("parenleft", 333);
        add("parenright", 333);
        add("asteriskmath", 500);
        add("plus", 549);
        add("comma", 250);
        add("minus", 549);
        add("period", 250);
        add("slash", 278);
        add("zero", 500);
        add("one", 500);
        add("two", 500);
        add("three", 500);
        add("four", 500);
        add("five", 500);
        add("six", 500);
        add("seven", 500);
        add("eight", 500);
        add("nine", 500);
        add("colon", 278);
        add("semicolon", 278);
        add("less", 549);
        add("equal", 549);
        add("greater", 549);
        add("question", 444);
        add("congruent", 549);
        // Upper- and lower-case names are separate entries, for example Alpha at 722 and alpha at
        // 631; the dictionary's comparer must treat case as significant, or adding the second one
        // would throw.
        add("Alpha", 722);
        add("Beta", 667);
        add("Chi", 722);
        add("Delta", 612);
        add("Epsilon", 611);
        add("Phi", 763);
        add("Gamma", 603);
        add("Eta", 722);
        add("Iota", 333);
        // Names with a trailing digit, such as theta1, are distinct keys from theta and Theta,
        // each with its own width.
        add("theta1", 631);
        add("Kappa", 722);
        add("Lambda", 686);
        add("Mu", 889);
        add("Nu", 722);
        add("Omicron", 722);
        add("Pi", 768);
        add("Theta", 741);
        add("Rho", 556);
        add("Sigma", 592);
        add("Tau", 611);
        add("Upsilon", 690);
        add("sigma1", 439);
        add("Omega", 768);
        add("Xi", 645);
        add("Psi", 795);
        add("Zeta", 611);
        add("bracketleft", 333);
        add("therefore", 863);
        add("bracketright", 333);
        add("perpendicular", 658);
        add("underscore", 500);
        add("radicalex", 500);
        add("alpha", 631);
        add("beta", 549);
        add("chi", 549);
        add("delta", 494);
        add("epsilon", 439);
        add("phi", 521);
        add("gamma", 411);
        add("eta", 603);
        add("iota", 329);
        add("phi1", 603);
        add("kappa", 549);
        add("lambda", 549);
        add("mu", 576);
        add("nu", 521);
        add("omicron", 549);
        add("pi", 549);
        add("theta", 521);
        add("rho", 549);
        add("sigma", 603);
        add("tau", 439);
        add("upsilon", 576);
        add("omega1", 713);
        add("omega", 686);
        add("xi", 493);
        add("psi", 686);
        add("zeta", 494);
        add("braceleft", 480);
        add("bar", 200);
        add("braceright", 480);
        add("similar", 549);
        add("Euro", 750);
        add("Upsilon1", 620);
        add("minute", 247);
        add("lessequal", 549);
        add("fraction", 167);
        add("infinity", 713);
        add("florin", 500);
        add("club", 753);
        add("diamond", 753);
        add("heart", 753);
        add("spade", 753);
        // Widths are not capped at 1000; arrowboth at 1042 is the widest entry in this table.
        add("arrowboth", 1042);
        add("arrowleft", 987);
        add("arrowup", 603);
        add("arrowright", 987);
        add("arrowdown", 603);
        add("degree", 400);
        add("plusminus", 549);
        add("second", 411);
        add("greaterequal", 549);
        add("multiply", 549);
        add("proportional", 713);
        add("partialdiff", 494);
        add("bullet", 460);
        add("divide", 549);
        add("notequal", 549);
        add("equivalence", 549);
        add("approxequal", 549);
        // A lookup for any name missing from this table finds no entry, so code that measures text
        // must handle absent glyphs itself.
        add("ellipsis", 1000);
        add("arrowvertex", 603);
        add("arrowhorizex", 1000);
        add("carriagereturn", 658);
        add("aleph", 823);
        add("Ifraktur", 686);
        add("Rfraktur", 795);
        add("weierstrass", 987);
        add("circlemultiply", 768);
        add("circleplus", 768);
        add("emptyset", 823);
        add("intersection", 768);
        add("union", 768);
        add("propersuperset", 713);
        add("reflexsuperset", 713);
        add("notsubset", 713);
        add("propersubset", 713);
        add("reflexsubset", 713);
        add("element", 713);
        add("notelement", 713);
        add("angle", 768);
        add("gradient", 713);
        add("registerserif", 790);
        add("copyrightserif", 790);
        add("trademarkserif", 890);
        add("product", 823);
        add("radical", 549);
        add("dotmath", 250);
        add("logicalnot", 713);
        add("logicaland", 603);
        add("logicalor", 603);
        add("arrowdblboth", 1042);
        add("arrowdblleft", 987);
        add("arrowdblup", 603);
        add("arrowdblright", 987);
        add("arrowdbldown", 603);
        add("lozenge", 494);
        add("angleleft", 329);
        add("registersans", 790);
        add("copyrightsans", 790);
        add("trademarksans", 786);
        add("summation", 713);
        // The tp, ex and bt suffixes give separate keys for the pieces of tall brackets and
        // braces, each of which can carry its own width.
        add("parenlefttp", 384);
        add("parenleftex", 384);
        add("parenleftbt", 384);
        add("bracketlefttp", 384);
        add("bracketleftex", 384);
        add("bracketleftbt", 384);
        add("bracelefttp", 494);
        add("braceleftmid", 494);
        add("braceleftbt", 494);
        add("braceex", 494);
        add("angleright", 329);
        add("integral", 274);
        add("integraltp", 686);
        add("integralex", 686);
        add("integralbt", 686);
        add("parenrighttp", 384);
        add("parenrightex", 384);
        add("parenrightbt", 384);
        add("bracketrighttp", 384);
        add("bracketrightex", 384);
        add("bracketrightbt", 384);
        add("bracerighttp", 494);
        add("bracerightmid", 494);
        add("bracerightbt", 494);
        add("apple", 790);

        // The object comes back fully populated; nothing later in this method changes it.
        return metrics;
    }
}
