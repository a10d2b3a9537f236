using Xunit;

namespace VelvaTo.Core.Tests
{
    public class BuildTests
    {
        [Fact]
        public void CoreAssemblyLoads() => Assert.NotNull(System.Reflection.Assembly.Load("VelvaTo.Core"));
    }
}
