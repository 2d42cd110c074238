/*
 * Plays whole turns to check how the end of a turn fights a battle and how the computer player
 * builds and moves. WhereIs scans both army slots of every square to find a division, and Attacker
 * reads the battle dialog's private division list to aim the mouse. The handlers for the modal
 * dialogs are registered before the click or Continue that opens them.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BattleMeister.Tests
{
    public class TurnTests
    {
        /// <summary>
        /// Returns (-1,-1) when no square holds the division, which is how a destroyed division
        /// shows up.
        /// </summary>
        static Point WhereIs(int divId)
        {
            for (int c = 0; c < Utility.board.getWmax(); c++)
                for (int r = 0; r < Utility.board.getHmax(); r++)
                {
                    Square sq = Utility.board.getSquare(c, r);
                    if ((sq.getArmy1() != null && sq.getArmy1().find(divId) != null)
                        || (sq.getArmy2() != null && sq.getArmy2().find(divId) != null))
                        return new Point(c, r);
                }
            return new Point(-1, -1);
        }

        // a point on the i-th attacker as the battle has placed it
        static Point Attacker(Battle b, int i)
        {
            BattleDivList bdl = (BattleDivList)typeof(Battle).GetField("bdl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b);
            // The +2,+2 puts the point just inside the division's drawn box rather than on its
            // corner.
            return bdl.GetItem(i).GetLoc() + new Size(2, 2);
        }

        [Fact]
        public void EndOfTurnFightsTheBattleAndTheWinnerTakesTheSquare()
        {
            PlayForm f = PlayForm.Play("duel.scn");
            // Move All takes every division of the army, so no selection is needed.
            PlayForm.OnDialog<ArmySplit>(d => PlayForm.Press(d, "Move All"));
            f.ClickArmy(1, 2);
            f.ClickSquare(2, 2, MouseButtons.Right);

            long over10 = 0, over11 = 0;
            // The battle opens during Continue; the dialog is closed once the two checksums are
            // taken, and the board checks below show the result.
            PlayForm.OnDialog<Battle>(b =>
            {
                over10 = PlayForm.HoverStatus(b, Attacker(b, 0), 475);
                over11 = PlayForm.HoverStatus(b, Attacker(b, 1), 475);
                b.Close();
            });
            f.Continue();
            Assert.NotEqual(over10, over11);   // the status names the armour division under the mouse

            Square sq = Utility.board.getSquare(2, 2);
            Assert.Equal(ImageHolder.ArmyColor.RED, sq.own);
            Assert.Equal(ImageHolder.ArmyColor.RED, sq.getArmy1().own);
            Assert.Equal(3, sq.getArmy1().getDivList().Length);
            Assert.Null(sq.getArmy2());
            // Division 20 is on no square, so it was destroyed.
            Assert.Equal(new Point(-1, -1), WhereIs(20));
            // White's turn came and went: it built at its capital
            Assert.Equal(ImageHolder.ArmyColor.WHITE, Utility.board.getSquare(4, 2).getArmy2().own);
        }

        [Fact]
        public void ComputerBuildsOnItsRichestSquareAndMovesItsArmyOneHexTowardTheEnemy()
        {
            PlayForm f = PlayForm.Play("west.scn");
            Player white = Utility.allist.get_player(ImageHolder.ArmyColor.WHITE);

            f.Continue();

            // White's new infantry stands at (0,2), in the square's second army slot.
            Army built = Utility.board.getSquare(0, 2).getArmy2();
            Assert.Equal(Div.Type.INF, built.getDivList().GetItem(0).type);
            // Money is the starting 300 plus this turn's income, less one infantry division.
            Assert.Equal(300 + white.turnIncome - Div.INF_COST, white.money);
            // from (1,2) one hex east, and no further that turn
            Assert.Equal(2, WhereIs(20).X);
            // Divisions 20 and 21 end the turn on the same square, one hex east of where they
            // started.
            Assert.Equal(WhereIs(20), WhereIs(21));

            // a friendly square holding 15 divisions takes one more
            Square from = Utility.board.getSquare(1, 0), to = Utility.board.getSquare(2, 0);
            // 15 divisions wait at the destination and 2 at the source.
            DivList full = new DivList(), two = new DivList();
            for (int i = 0; i < 15; i++) full.AddDiv(new Div(ImageHolder.ArmyColor.WHITE, Div.Type.INF, false, new Point(2, 0)));
            for (int i = 0; i < 2; i++) two.AddDiv(new Div(ImageHolder.ArmyColor.WHITE, Div.Type.INF, false, new Point(1, 0)));
            to.setArmy1(new Army(ImageHolder.ArmyColor.WHITE, Utility.GetNextId(), to, full, 1));
            from.setArmy1(new Army(ImageHolder.ArmyColor.WHITE, Utility.GetNextId(), from, two, 1));
            // mapScreen is private, so it is read by reflection; CompMove also needs a Graphics to
            // draw with.
            MapScreen map = (MapScreen)typeof(MeisterForm).GetField("mapScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            using (Graphics g = f.CreateGraphics())
                map.CompMove(new Point(1, 0), new Point(2, 0), null, g);
            // One division joins, making 16, and one stays at the source.
            Assert.Equal(16, to.getArmy1().getDivList().Length);
            Assert.Equal(1, from.getArmy1().getDivList().Length);
        }
    }
}
