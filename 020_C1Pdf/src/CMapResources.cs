/// <summary>
/// Marks the assembly that embeds the predefined CMaps, as resources named
/// "*.Font.CMap.Standard.&lt;name&gt;.txt" (Font/CMap/Standard/ beside this file).
/// @cond hidden
/// </summary>
internal static class CMapResources
{
}
/// @endcond
