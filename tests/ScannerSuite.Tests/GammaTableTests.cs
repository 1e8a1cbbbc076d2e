using ScannerImage;
using Xunit;

namespace ScannerSuite.Tests
{
    public class GammaTableTests
    {
        [Fact]
        public void FourArgumentTableFillsThreeEqualBlocks()
        {
            uint[] table = new uint[768];
            new ImageProcess().GetGammaTable(ref table, 0, 0, 1.0);
            Assert.Equal(table[10], table[10 + 256]);
            Assert.Equal(table[10], table[10 + 512]);
        }
    }
}
