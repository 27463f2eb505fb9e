using MilaTor.BoundObjects;
using Xunit;

namespace SyvoVel.Tests
{
    public class ScalesTests
    {
        [Fact]
        public void MassaKFrameGivesGramsAndBadFrameGivesZero()
        {
            // The last five bytes of a Massa-K frame; bytes 2 and 3 hold the weight, little-endian.
            Assert.Equal(1000, ScalesBoundObject.ConvertBuffer("F855E80300", 4, 8, 4));
            Assert.Equal(0, ScalesBoundObject.ConvertBuffer("F855", 4, 8, 4));
            Assert.Equal(0, ScalesBoundObject.ConvertBuffer("F855ZZ0300", 4, 8, 4));
        }
    }
}
