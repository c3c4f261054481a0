using System.Reflection;
using System.Windows.Markup;
 
 
namespace C1.WPF.Theming.ExpressionLight
{
	/// <summary>
	/// Defines the ExpressionLight theme for C1 control suite. 
	/// </summary>
	public class C1ThemeExpressionLight : C1Theme
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1ThemeExpressionLight"/> class.
		/// </summary>
		public C1ThemeExpressionLight() : this(null, string.Empty) 
		{ 
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ThemeExpressionLight"/> class.
		/// </summary>
		public C1ThemeExpressionLight(System.Reflection.Assembly assembly, string overrides) : base(typeof(C1.WPF.Theming.ExpressionLight.C1ThemeExpressionLight).Assembly, "ExpressionLight", assembly, overrides) {}
	}
}
