using Xunit;

namespace Game.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Builds()
        {
            Assert.Equal(0, Player.Program.Main(new string[0]));
        }
    }
}
