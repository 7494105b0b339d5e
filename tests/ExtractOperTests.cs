/*
 * Tests that an ExtractOper with no deck opened answers code 1001 and still closes with 0, and
 * that its DPI values are positive.
 */
using PptExtract;
using Xunit;

namespace Tests
{
    public class ExtractOperTests
    {
        [Fact]
        public void UnopenedDeckAnswersOpenErrorAndClosesCleanly()
        {
            IOper oper = new ExtractOper();

            // No Open call comes before these calls, so 1001 is the answer for an unopened deck.
            Assert.Equal("{\"code\":1001}", oper.Info());
            Assert.Equal("{\"code\":1001}", oper.Extract(1, System.IO.Path.GetTempPath()));
            Assert.Equal(0, oper.Close());
        }

        [Fact]
        public void DpiIsTheScreens()
        {
            ExtractOper oper = new ExtractOper();

            Assert.True(oper.DpiX() > 0);
            Assert.True(oper.DpiY() > 0);
        }
    }
}
