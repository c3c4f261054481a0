/// <summary>
/// The data of a <see cref="ShapeKind.Frame"/> shape: the picture frame that the drawing group
/// adds for a picture (AddPicture) and as its background.
/// </summary>
internal class PictureFrameShape : ImageShape
{
	internal override ShapeKind Kind
	{
		get { return ShapeKind.Frame; }
	}
}
