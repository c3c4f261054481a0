using System.Globalization;
using System.Resources;

namespace C1.Schedule.Localization
{
	/// <summary>
	/// Looks up the library's texts in its resources (C1.ScheduleCore.Resources.*).
	/// </summary>
	internal static class C1Localizer
	{
		/// <summary>
		/// Returns the text of <paramref name="key"/> in the resource set <paramref name="resourceName"/>
		/// for the current UI culture, or <paramref name="defaultValue"/> when there is none.
		/// </summary>
		internal static string GetString(string resourceName, string key, string defaultValue)
		{
			ResourceManager manager = new ResourceManager("C1.ScheduleCore.Resources." + resourceName, typeof(C1Localizer).Assembly);
			string text = manager.GetString(key, CultureInfo.CurrentUICulture);
			return string.IsNullOrEmpty(text) ? defaultValue : text;
		}
	}
}
