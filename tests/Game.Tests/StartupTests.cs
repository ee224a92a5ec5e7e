using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        [Fact]
        public void Job01_StartUp_LoadsConfigArtAndLocalization_ThenTitle()
        {
            using (var game = new GameRun())
            {
                game.Run(4);
                Assert.True(game.Active<TitleScreen>());
                Assert.False(game.Active<SplashScreen>());
                Assert.True(game.Shows("sprite=game_ui_logo"));
                Assert.Equal(1, game.Requests("GET localization?lang=en"));
            }
        }
    }
}
