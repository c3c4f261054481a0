using System.Linq;
using System.Reflection;

namespace C1.WPF.Theming.Cosmopolitan
{
	/// <summary>
	/// Theme for C1 Controls. 
	/// </summary>
	public class C1ThemeCosmopolitan : C1.WPF.Theming.C1Theme
	{
		#region ** ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="C1ThemeCosmopolitan"/> class.
		/// </summary>
		public C1ThemeCosmopolitan() : this(null, string.Empty)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="C1ThemeCosmopolitan"/> class.
		/// </summary>
		/// <param name="assembly">
		/// The assembly with embedded C1 theme resources. 
		/// If you do not provide an assembly then C1 theme resources are loaded from the current assembly.
		/// </param>
		/// <param name="overrides">
		/// The resource set name containing C1 theme resources to be used for overriding the ones loaded from the specified assembly.
		/// </param>
		public C1ThemeCosmopolitan(System.Reflection.Assembly assembly, string overrides)
			: base(typeof(C1.WPF.Theming.Cosmopolitan.C1ThemeCosmopolitan).Assembly, "Cosmopolitan", assembly, overrides)
		{
		}
		#endregion
	}
}
