internal partial class SurrogateClassifier
{
	/// <summary>
	/// The line-break class of each UTF-16 code unit, and the break rule between two classes. Their
	/// data is hidden in the product and is not written here: every unit has class 0 and no pair
	/// allows a break, so lines wrap at spaces or are cut at the line width.
	/// </summary>
	internal static readonly byte[] CharClasses = new byte[65536];

	internal static readonly BreakRule[,] BreakRules = new BreakRule[36, 36];
}

/// <summary>
/// Whether a line may break between two character classes: never, only after a space, or always.
/// </summary>
internal enum BreakRule : byte
{
	None,
	AfterSpace,
	Always
}
