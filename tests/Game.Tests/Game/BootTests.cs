// Boot, the faction choice on a first run, and a saved game that skips it.
using Xunit;

namespace Game.Tests.GameTests
{
    /// <summary>
    /// Boots fresh, chooses Alliance, then boots again from the same save folder to check that the
    /// choice was stored and the faction screen is skipped.
    /// </summary>
    public class BootTests
    {
        [Fact]
        public void FirstRunOffersFactionsAndSavedGameSkipsChoice()
        {
            var game = new GameBoot();
            var screen = game.Screen();
            Assert.Contains("StartupPanel(Clone)/Choose/Horde [button]", screen);
            Assert.Contains("text=\"Alliance\"", screen);

            game.Run("click Alliance", "wait 0.5");
            Assert.False(game.Data.useHorde);
            Assert.NotNull(game.Panel);
            Assert.Contains("Main/Background sprite=bg_alliance", game.Screen());
            // The tab buttons take the faction's colours
            Assert.Equal(game.Panel.allianceColor[0], game.Panel.buttonInfo[0].button.colors.normalColor);
            Assert.Equal(game.Panel.allianceColor[1], game.Panel.buttonInfo[4].hightlight.color);
            // The two palettes differ, so the colour checks above could not pass if the Horde
            // palette had been applied.
            Assert.NotEqual(game.Panel.hordeColor[0], game.Panel.allianceColor[0]);

            // Quitting before the second boot writes the save, and passing SaveDir makes the new
            // GameBoot load it instead of starting fresh.
            game.Run("quit");
            var again = new GameBoot(game.SaveDir);
            Assert.DoesNotContain("Choose/Horde", again.Screen());
            Assert.NotNull(again.Panel);
            Assert.False(again.Data.useHorde);
        }
    }
}
