/*
 * Passes this class's own assembly and a fixed theme name to the base theme, along with an
 * optional caller assembly and an overrides string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

namespace C1.WPF.Theming.ExpressionDark
{
    public class C1ThemeExpressionDark : C1Theme
    {
        /// <summary>
        /// Chains to the other constructor with no assembly and an empty overrides string.
        /// </summary>
        public C1ThemeExpressionDark() : this(null, string.Empty)
        {
        }

        public C1ThemeExpressionDark(System.Reflection.Assembly assembly, string overrides)
            : base(typeof(C1ThemeExpressionDark).Assembly, "ExpressionDark", assembly, overrides)
        {
        }
    }
}
