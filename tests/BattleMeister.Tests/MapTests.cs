/*
 * Drives the game window through PlayForm and checks how the map view moves, how the help area
 * follows the mouse, and how building works on the build screen. Each test starts a scenario on
 * turn 1 and then reads the static state in Utility (view origin, board, players) after simulated
 * clicks. Drawn output is compared by pixel checksums, so a test can only show that two drawings
 * differ or match, never what text they hold.
 */
using System.Drawing;
using Xunit;

namespace BattleMeister.Tests
{
    public class MapTests
    {
        // a checksum of the help area on the right, as the form draws it
        static long HelpArea(PlayForm f)
        {
            // The rectangle runs from HELP_X to the right edge of the client area and is 90 pixels
            // tall, so changes drawn elsewhere on the screen leave this checksum alone.
            return PlayForm.Checksum(f.Shot(), new Rectangle(MapScreen.HELP_X, MapScreen.HELP_Y,
                f.ClientRectangle.Width - MapScreen.HELP_X, 90));
        }

        [Fact]
        public void EdgeButtonsAndOverviewMoveTheViewAndTheHelpFollowsTheMouse()
        {
            // dispc and dispr are the column and row of the view origin, which the edge buttons
            // and the overview change below.
            PlayForm f = PlayForm.Play(1);   // Border War, centred on Red's capital (1,4)
            Assert.Equal(1, Utility.dispc);
            Assert.Equal(3, Utility.dispr);

            // One click on the right edge and one on the bottom edge each shift the view by one:
            // (1,3) becomes (2,4).
            f.ClickAt(940, 400);             // >
            f.ClickAt(470, 800);             // v
            Assert.Equal(2, Utility.dispc);
            Assert.Equal(4, Utility.dispr);

            f.ClickAt(961 + 10 * 8 + 4, 100 + 9 * 8 + 4);   // overview, square (8,7)
            Assert.Equal(6, Utility.dispc);
            Assert.Equal(6, Utility.dispr);

            // Hex reads the current dispc and dispr, so these rectangles are only right once the
            // overview click has moved the view.
            Rectangle capital = PlayForm.Hex(8, 5), clear = PlayForm.Hex(6, 6);
            f.MoveTo(capital.X + 10, capital.Bottom - 10);
            long overCapital = HelpArea(f);
            f.MoveTo(clear.X + 10, clear.Bottom - 10);
            Assert.NotEqual(overCapital, HelpArea(f));
            // A point 2 pixels away inside the same hex must draw the same help, so the help
            // depends on the square under the mouse and not on the exact pixel.
            f.MoveTo(capital.X + 12, capital.Bottom - 12);
            Assert.Equal(overCapital, HelpArea(f));
        }

        [Fact]
        public void BuildingPutsAPaidDivisionOnTheSquare()
        {
            PlayForm f = PlayForm.Play(0);   // Skirmish
            Player red = Utility.allist.get_player(ImageHolder.ArmyColor.RED);
            int money = red.money;

            // A left click on one of Red's own squares switches the form to the BUILD state.
            f.ClickSquare(1, 1);
            Assert.Equal(MeisterForm.GameState.BUILD, f.gameState);
            // The button is placed relative to the right edge, so it follows the client width.
            f.ClickAt(f.ClientRectangle.Width - 135, 425);   // Build Infantry
            f.Continue();

            Assert.Equal(MeisterForm.GameState.MAP, f.gameState);
            Assert.Equal(money - Div.INF_COST, red.money);
            Army built = Utility.board.getSquare(1, 1).getArmy1();
            Assert.Equal(ImageHolder.ArmyColor.RED, built.own);
            Assert.Equal(Div.Type.INF, built.getDivList().GetItem(0).type);
            // A division just built counts as moved, so it can't leave the square on the turn it
            // was bought.
            Assert.True(built.areAllDivisionsMoved());
            // numBuilds counts the builds made on this square this turn.
            Assert.Equal(1, Utility.board.getSquare(1, 1).numBuilds);
        }

        [Fact]
        public void BuildScreenDescribesEachDivisionUnderTheMouse()
        {
            PlayForm f = PlayForm.Play(0);   // Skirmish: infantry #10 and #11 at (2,2)
            f.ClickSquare(2, 2);
            // The same 400x50 status band that HoverStatus checksums in dialogs, here at y 485 on
            // the build screen.
            Rectangle status = new Rectangle(30, 485, 400, 50);
            f.MoveTo(52, 152);
            long over10 = PlayForm.Checksum(f.Shot(), status);
            // 50 pixels to the right lands on the next division, #11, so the status must change.
            f.MoveTo(102, 152);
            Assert.NotEqual(over10, PlayForm.Checksum(f.Shot(), status));
        }
    }
}
