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
            Assert.Equal(horizontal, RenderFragmentLayout.IsHorizontalFlow(angle, ownAlignment, true, 0, true, 0));
        }

        [Fact]
        public void FixedSidesDecideTheFlowAtOtherAngles()
        {
            // At 30 degrees a 10 by 10 box allows a longer line along the width.
            Assert.True(RenderFragmentLayout.IsHorizontalFlow(30f, false, false, 10, false, 10));
            Assert.False(RenderFragmentLayout.IsHorizontalFlow(30f, false, false, 100, false, 10));
        }
    }
}
