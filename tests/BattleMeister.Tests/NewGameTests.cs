/*
 * Checks that a victory leads back through the intro to a fresh scenario choice, and that picking
 * a scenario again reloads it from its file even after a turn has changed money and armies. Both
 * tests drive the form only through Continue and the scenario boxes.
 */
using Xunit;

namespace BattleMeister.Tests
{
    public class NewGameTests
    {
        [Fact]
        public void VictoryLeadsBackToTheIntroAndANewGameIsChosenThere()
        {
            PlayForm f = PlayForm.Play(1);   // Border War
            // Red takes every White square but the capital: far over 75%
            for (int c = 0; c < Utility.board.getWmax(); c++)
                for (int r = 0; r < Utility.board.getHmax(); r++)
                {
                    Square sq = Utility.board.getSquare(c, r);
                    // White keeps its capital, so it still holds a square and the win comes from
                    // Red's share of the owned squares.
                    if (sq.own == ImageHolder.ArmyColor.WHITE && sq.GetTerrainType() != Square.Terrain.Capital)
                        sq.own = ImageHolder.ArmyColor.RED;
                }

            f.Continue();
            Assert.Equal(MeisterForm.GameState.VICTORY, f.gameState);
            // From VICTORY one Continue returns to INTRO, and the next one opens the scenario
            // screen.
            f.Continue();
            Assert.Equal(MeisterForm.GameState.INTRO, f.gameState);
            f.Continue();
            f.ClickBox(0);                   // Skirmish's box: Border War's is the one checked
            Assert.Equal("Skirmish", Utility.scenario.title);
            f.Continue();

            Assert.Equal(MeisterForm.GameState.MAP, f.gameState);
            // A width of 8 shows that Skirmish's board has replaced Border War's 10-column one.
            Assert.Equal(8, Utility.board.getWmax());
        }

        [Fact]
        public void AScenarioLoadedAgainStartsAsItsFileSays()
        {
            PlayForm f = PlayForm.Play(0);   // Skirmish
            // After this turn both sides' money and armies differ from the file, so the values
            // below can only come from a reload.
            f.Continue();                    // White builds and moves, Red gets its income

            // selectScenario returns true when the scenario was loaded.
            Assert.True(f.selectScenario());

            Assert.Equal(300, Utility.allist.get_player(ImageHolder.ArmyColor.RED).money);
            Assert.Equal(300, Utility.allist.get_player(ImageHolder.ArmyColor.WHITE).money);
            Assert.Equal(3, Utility.board.getSquare(2, 2).getArmy1().getDivList().Length);
            Assert.Equal(3, Utility.board.getSquare(5, 2).getArmy1().getDivList().Length);
            // No army stands at (6,3) once the file's layout has been restored.
            Assert.Null(Utility.board.getSquare(6, 3).getArmy1());
        }
    }
}
