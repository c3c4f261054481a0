/*
 * Checks how RenderFragmentLayout chooses between horizontal and vertical text flow from an angle,
 * a flag and two width and height pairs. It also checks how it splits a three-line text by height
 * into the lines that fit and the rest.
 */
using Xunit;

namespace C1_022.Tests
{
    public class PreviewLayoutTests
    {
        [Theory]
        [InlineData(0f, false, true)]
        [InlineData(90f, false, false)]
        [InlineData(0f, true, false)]
        [InlineData(30f, false, true)]
        public void TextFlowFollowsTheAngleWhenBothSidesAreAuto(float angle, bool ownAlignment, bool horizontal)
        {
            // At 0 and 30 degrees the flow is horizontal and at 90 it is not; setting the second
            // argument turns it off even at 0.
            Assert.Equal(horizontal, RenderFragmentLayout.IsHorizontalFlow(angle, ownAlignment, true, 0, true, 0));
        }

        [Fact]
        public void FixedSidesDecideTheFlowAtOtherAngles()
        {
            // At 30 degrees a 10 by 10 box allows a longer line along the width.
            Assert.True(RenderFragmentLayout.IsHorizontalFlow(30f, false, false, 10, false, 10));
            // Raising the first fixed side to 100 against a height of 10 turns the result to false
            // at the same angle.
            Assert.False(RenderFragmentLayout.IsHorizontalFlow(30f, false, false, 100, false, 10));
        }

        [Fact]
        public void ASplitCutsAfterTheLinesThatFitAndKeepsTextThatFitsWhole()
        {
            C1.C1Preview.TextRenderObject text = new C1.C1Preview.TextRenderObject { Document = new C1.C1Preview.C1PrintDocument(), Text = "one\ntwo\nthree" };
            text.Style.Orphans = 0;
            C1.C1Preview.FragmentState fragment = new C1.C1Preview.FragmentState(text);

            // Room for a single line: the rest is left over and the cut falls after that line.
            C1.C1Preview.SplitResult tight = new C1.C1Preview.SplitResult { NonSplitDimensionContentSize = 10000, ContentRealSplitPos = 1 };
            Assert.True(RenderFragmentLayout.TrySplitByHeight(fragment, tight));
            Assert.False(tight.RemainderFits);
            // Only the first line fits, and "one" plus its newline is 4 characters, so the cut
            // falls right after the first newline.
            Assert.Equal(4, tight.BestTextLength);

            C1.C1Preview.SplitResult roomy = new C1.C1Preview.SplitResult { NonSplitDimensionContentSize = 10000, ContentRealSplitPos = 100000 };
            Assert.True(RenderFragmentLayout.TrySplitByHeight(fragment, roomy));
            // A split position of 100000 leaves room for all three lines, so the remainder is
            // reported as fitting.
            Assert.True(roomy.RemainderFits);
        }
    }
}
