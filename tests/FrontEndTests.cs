using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class FrontEndTests
    {
        [Fact]
        public void IntroScreenShowsLocalizedPromptAndHidesOnAnyKey()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start();
            Assert.Contains("\"PRESS ANY KEY\"", host.Run("show IntroScreen/PressKey Text.text"));
            host.Run("key Space");
            Assert.Contains("inactive", host.Run("show IntroScreen"));
        }
    }
}
