/*
 * Checks start-up from the shipped files (ring lists and log), that choosing a scenario loads its
 * board, and that a scenario file loads only when it is whole. The theory damages one piece of
 * skirmish.scn at a time and expects load to fail; only the unchanged files load.
 */
using System.IO;
using Xunit;

namespace BattleMeister.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensTheIntroFromTheShippedFiles()
        {
            // Start sets the current directory to the test binaries, so relative names like
            // log.txt and skirmish.scn resolve there.
            PlayForm f = PlayForm.Start();

            Assert.Equal(MeisterForm.GameState.INTRO, f.gameState);
            Assert.Equal(15, Utility.eringl.Count());
            Assert.Equal(15, Utility.oringl.Count());
            Assert.True(File.Exists("log.txt"));
        }

        [Fact]
        public void ChoosingAScenarioLoadsItsBoard()
        {
            PlayForm f = PlayForm.Start();
            f.Continue();
            Assert.Equal(MeisterForm.GameState.SCENARIO, f.gameState);
            Assert.Equal("Skirmish", Utility.scenario.title);

            // Clicking a box replaces Utility.scenario at once, before Continue.
            f.ClickBox(1);
            Assert.Equal("Border War", Utility.scenario.title);
            f.Continue();

            Assert.Equal(MeisterForm.GameState.MAP, f.gameState);
            Assert.Equal(10, Utility.board.getWmax());
            Assert.Equal(ImageHolder.ArmyColor.RED, Utility.board.getSquare(1, 4).getArmy1().own);
            // In Border War, White's army at (8,5) is in the square's second army slot.
            Assert.Equal(ImageHolder.ArmyColor.WHITE, Utility.board.getSquare(8, 5).getArmy2().own);
        }

        [Theory]
        [InlineData("skirmish.scn", "skirmish.scn")]
        [InlineData("borderwar.scn", "borderwar.scn")]
        [InlineData("skirmish.scn", "missing.scn")]
        [InlineData("ENDIDENT", "ENDID")]
        [InlineData("m:8:6:1:50", "m:8:6:1")]
        [InlineData("p:w:White Empire:c:white.gif:300", "p:w:White Empire:c:300")]
        [InlineData("a:West:1", "# a:West:1")]
        [InlineData("a:East:2", "a:East:two")]
        [InlineData("7:5:w:1:0:0", "8:5:w:1:0:0")]
        [InlineData("ENDDIV", "ENDDIVX")]
        public void ScenarioFileLoadsOnlyWhenWhole(string from, string to)
        {
            PlayForm.Start();
            // Every occurrence of from is replaced by to; for the .scn cases this leaves the file
            // as it was, because they don't load it.
            File.WriteAllText("damaged.scn", File.ReadAllText("skirmish.scn").Replace(from, to));

            // Names ending in .scn are loaded directly, so missing.scn tests a file that isn't
            // there; every other case loads the damaged copy.
            Assert.Equal(from == to, new Scenario().load(from.EndsWith(".scn") ? to : "damaged.scn"));
        }
    }
}
