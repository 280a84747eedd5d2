using Xunit;

namespace DradeNo.Tests
{
    public class BuildTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
