/*
 * Builds a theme by passing the base C1Theme this class's own assembly and the fixed name
 * "BureauBlack".
 */
using System.Reflection;

namespace C1.WPF.Theming.BureauBlack
{
    public class C1ThemeBureauBlack : C1Theme
    {
        /// <summary>
        /// The parameterless form passes a null assembly and empty overrides.
        /// </summary>
        public C1ThemeBureauBlack() : this(null, string.Empty) { }

        public C1ThemeBureauBlack(Assembly assembly, string overrides)
            : base(typeof(C1ThemeBureauBlack).Assembly, "BureauBlack", assembly, overrides)
        {
        }
    }
}
