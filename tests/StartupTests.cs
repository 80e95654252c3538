using Xunit;

namespace Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartsOnlineIntoTheMenuWithTheLibraryTiles()
        {
            using var run = new GameRun();
            var shown = run.Do("show /Menu");
            Assert.Contains("Pair(Clone)", shown);
        }
    }
}
