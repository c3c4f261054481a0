/*
 * Adds shapes to a ShapeGroup built over a fresh DocumentRoot and checks the result. Adding a
 * shape identical to one already there returns the existing shape. A line's drawing direction is
 * kept as flip flags, and rectangles keep their outline. The last test checks where ImageShape2
 * places an aligned, clipped picture, measured in twips.
 */
using System.Drawing;
using Xunit;

namespace C1_022.Tests
{
    public class CanvasTests
    {
        [Fact]
        public void ALineIsAddedOnceAndKeepsItsDirection()
        {
            ShapeGroup group = new ShapeGroup(new DocumentRoot());

            Shape line = group.AddLine(30, 10, 10, 40);
            Shape again = group.AddLine(30, 10, 10, 40);
            Shape other = group.AddLine(10, 10, 30, 40);

            // Identical endpoints return the existing shape; the same endpoints in another order
            // make a new one.
            Assert.Same(line, again);
            Assert.NotSame(line, other);
            Assert.Equal(ShapeKind.Line, line.ShapeType);
            // Drawn right to left: flipped horizontally; top to bottom: not flipped vertically.
            Assert.True(line.FlipH);
            Assert.False(line.FlipV);
            // The bounds are the min/max corners 10,10 to 30,40, whatever the direction.
            Assert.True(line.HasBounds(10, 10, 30, 40));
        }

        [Fact]
        public void RectanglesKeepTheirOutlineAndTextBoxesAreFoundAgain()
        {
            ShapeGroup group = new ShapeGroup(new DocumentRoot());
            RectangleF bounds = new RectangleF(10, 10, 20, 20);

            Shape rectangle = group.AddRectangle(bounds);
            Shape box = group.AddTextBox(bounds);

            Assert.True(rectangle.Line);
            // Called with the same bounds and true, AddTextBox returns the box added earlier.
            Assert.Same(box, group.AddTextBox(bounds, true));
        }

        [Fact]
        public void AnAlignedPictureIsMovedNotStretched()
        {
            using (Bitmap bmp = new Bitmap(10, 10))
            {
                bmp.SetResolution(96, 96);

                // 10 pixels at 96 dpi are 150 twips; bottom-right in a 2000 x 1000 area.
                ImageShape2 shape = new ImageShape2(bmp, new Size(2000, 1000), ContentAlignment.BottomRight, ImageScaling.Clip);

                // 10 px × 1440 / 96 = 150 twips; the picture sits at 2000 − 150 = 1850 and 1000 −
                // 150 = 850.
                Assert.Equal(new Rectangle(1850, 850, 150, 150), shape.Bounds);
            }
        }
    }
}
