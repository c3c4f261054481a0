// Stand-in for the theming library's theme-part descriptors: only the members the Material theme calls.
using System.Collections.Generic;
using System.Reflection;

namespace C1.WPF.Theming.Primitives
{
    /// <summary>
    /// The resource dictionaries merged before and after the generic control styles.
    /// </summary>
    public class C1ThemeParts
    {
        public List<C1ThemePart> Before { get; set; }

        public List<C1ThemePart> After { get; set; }
    }

    /// <summary>
    /// One resource dictionary embedded in an assembly.
    /// </summary>
    public class C1ThemePart
    {
        public Assembly Assembly { get; set; }

        public string UriSource { get; set; }
    }
}
