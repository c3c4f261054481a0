/// <summary>
/// The data of a <see cref="ShapeKind.Picture"/> shape: the text box that the drawing group adds
/// (AddTextBox), holding its text as children.
/// </summary>
internal class TextFrameShape : TextShape2
{
	internal override ShapeKind Kind
	{
		get { return ShapeKind.Picture; }
	}
}
