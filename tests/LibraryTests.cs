using System.IO;
using MeteorLibraryPL.Class;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        [Fact]
        public void PictureDimensionReadsGifHeader()
        {
            var stream = new MemoryStream(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 0x20, 0x01, 0x10, 0x00, 0, 0, 0 });
            var size = clsPictureDimension.GetDimensions(stream);
            Assert.Equal(288, size.Width);
            Assert.Equal(16, size.Height);
        }
    }
}
