using ExpressMath;
using Xunit;

namespace ExpressMath.Tests
{
    public class ExpressionEngineTests
    {
        [Fact]
        public void Placeholder() { }
    }
}
