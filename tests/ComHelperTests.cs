/*
 * Checks that GetTypeName gives an empty string for null and for a plain .NET object.
 */
using ComUtils;
using Xunit;

namespace Tests
{
    public class ComHelperTests
    {
        [Fact]
        public void NullAndPlainObjectsHaveNoTypeName()
        {
            Assert.Equal("", ComHelper.GetTypeName(null));
            Assert.Equal("", ComHelper.GetTypeName(new object()));
        }
    }
}
