/*
 * Checks the game rules directly rather than through clicks: the victory share, turn income,
 * healing, choosing a division, hex directions and distances, grid hit tests, the ring file and
 * battle rounds. Tests that read the board start a scenario first, because Utility.board,
 * Utility.allist and the ring lists are static and filled by loading; the Div, DivList and HGrid
 * tests build their own objects. The static state is shared, which is why parallel test runs are
 * turned off for the assembly in PlayForm.cs.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace BattleMeister.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// colRows holds flat (col,row) pairs; an odd count makes the last read go past the end of
        /// the array.
        /// </summary>
        static void Own(ImageHolder.ArmyColor side, params int[] colRows)
        {
            for (int i = 0; i < colRows.Length; i += 2)
                Utility.board.getSquare(colRows[i], colRows[i + 1]).own = side;
        }

        [Fact]
        public void WinnerHoldsThreeQuartersOfTheOwnedSquares()
        {
            PlayForm.Play(0);   // Skirmish, 8x6
            // Every square is cleared first, so only the squares set below count toward anyone's
            // share.
            for (int c = 0; c < 8; c++)
                for (int r = 0; r < 6; r++)
                    Utility.board.getSquare(c, r).own = ImageHolder.ArmyColor.INVALID;
            Own(ImageHolder.ArmyColor.RED, 0, 0, 1, 0);
            Own(ImageHolder.ArmyColor.WHITE, 7, 5);
            // Red holds 2 of 3 owned squares, about 67%, which is below 75%, so there is no
            // winner.
            Assert.Equal(ImageHolder.ArmyColor.INVALID, Utility.board.CheckWinner(Board.VICTORY.PERC_75));

            Own(ImageHolder.ArmyColor.RED, 2, 0);
            // Now Red holds 3 of 4, exactly 75%, and wins.
            Assert.Equal(ImageHolder.ArmyColor.RED, Utility.board.CheckWinner(Board.VICTORY.PERC_75));

            // A player whose owner is '0' no longer wins even with the same squares.
            Utility.allist.get_player(ImageHolder.ArmyColor.RED).owner = '0';   // out of the game
            Assert.Equal(ImageHolder.ArmyColor.INVALID, Utility.board.CheckWinner(Board.VICTORY.PERC_75));
        }

        [Fact]
        public void TurnIncomeIsFiftyPlusTheSideSquaresIncome()
        {
            PlayForm.Play(0);   // Red: capital 30, town 22, forest 5, 15 clear squares
            Player red = Utility.allist.get_player(ImageHolder.ArmyColor.RED);
            // 257 = 50 + 30 + 22 + 5 + 150, so each of the 15 clear squares yields 10.
            Assert.Equal(257, red.turnIncome);
            // Turn 1 has already paid the first income on top of the starting 300.
            Assert.Equal(300 + 257, red.money);

            Square town = Utility.board.getSquare(5, 1);
            town.own = ImageHolder.ArmyColor.RED;
            town.numBuilds = 1;
            // Square (3,0) is water, so owning it adds nothing to the income.
            Own(ImageHolder.ArmyColor.RED, 3, 0);   // water: nothing
            // Calling the start of the turn directly pays income again and resets the per-turn
            // counters.
            Utility.board.StartTurnActions(ImageHolder.ArmyColor.RED);

            Assert.Equal(257 + 22, red.turnIncome);
            // 300 + 257 + 279 = 836: the town's 22 now counts toward the second payment.
            Assert.Equal(300 + 257 + 279, red.money);
            Assert.Equal(ImageHolder.ArmyColor.RED, town.getStartTurnOwner());
            // numBuilds returns to 0, so each turn starts with no builds used on the square.
            Assert.Equal(0, town.numBuilds);
        }

        [Fact]
        public void HealingDependsOnMovedFoughtAndTheStartOfTheTurn()
        {
            // A new infantry division starts whole at 100 hit points, so Heal reports that nothing
            // was done.
            Div d = new Div(ImageHolder.ArmyColor.RED, Div.Type.INF, false, new Point(0, 0));
            Assert.False(d.Heal(false));                 // whole
            d.setChp(50);
            Assert.True(d.Heal(false));
            // 50 + 15 = 65: an unmoved division regains 15% of its maximum of 100.
            Assert.Equal(65, d.getChp());                // unmoved: 15%
            d.isMoved = true;
            Assert.True(d.Heal(false));
            Assert.Equal(70, d.getChp());                // moved: 5%
            d.setChp(98);
            Assert.True(d.Heal(false));
            // 98 + 5 would be 103, but the result is capped at 100.
            Assert.Equal(100, d.getChp());               // never past the maximum

            d.isMoved = false;
            d.setChp(16);
            // At the start of a turn only a division at 15 or below heals: 16 is refused, while 15
            // rises to 30.
            Assert.False(d.Heal(true));                  // start of turn: only at 15% or less
            d.setChp(15);
            Assert.True(d.Heal(true));
            Assert.Equal(30, d.getChp());
            Assert.True(d.isMoved);                      // and then it can't move

            d.isFought = true;
            // A division that has fought this turn doesn't heal at all.
            Assert.False(d.Heal(false));
        }

        [Fact]
        public void WeakestHealthyIsTheWeakestUnmovedDivisionAtThreeQuartersHealthOrElseTheStrongest()
        {
            DivList dl = new DivList();
            Div arm = new Div(ImageHolder.ArmyColor.RED, Div.Type.ARM, false, new Point(0, 0));
            Div inf = new Div(ImageHolder.ArmyColor.RED, Div.Type.INF, false, new Point(0, 0));
            Div mech = new Div(ImageHolder.ArmyColor.RED, Div.Type.MECH, false, new Point(0, 0));
            // The mech is the weakest but is below three quarters health, so it doesn't count as
            // healthy.
            mech.setChp(60);    // weakest of all, but hurt
            dl.AddDiv(arm);
            dl.AddDiv(inf);
            dl.AddDiv(mech);
            // Index 1, the infantry, is the weakest of the healthy, unmoved divisions.
            Assert.Equal(1, dl.WeakestHealthy());

            inf.isMoved = true;
            // With the infantry moved, only the armour at index 0 is healthy and unmoved.
            Assert.Equal(0, dl.WeakestHealthy());

            arm.setChp(50);     // none healthy: the strongest, 800 against 780
            // With none healthy, the stronger of the unmoved armour and mech is chosen, which is
            // index 0 again.
            Assert.Equal(0, dl.WeakestHealthy());

            arm.isMoved = mech.isMoved = true;
            // -1 means no division is unmoved.
            Assert.Equal(-1, dl.WeakestHealthy());
        }

        [Fact]
        public void GeneralDirectionLeadsToEachNeighbourAndDistanceCountsTheSteps()
        {
            PlayForm.Play(0);   // GetGeneralDistance stays on the 8x6 board
            // (2,2) and (3,2) lie in columns of different parity, and hex neighbours are offset
            // differently in even and odd columns, so both kinds are checked.
            foreach (Point from in new[] { new Point(2, 2), new Point(3, 2) })
            {
                Assert.Equal(Utility.HexDir.SAME, Utility.GetGeneralDirection(from, from));
                for (Utility.HexDir dir = Utility.HexDir.N; dir <= Utility.HexDir.NW; dir++)
                {
                    Point to = Utility.getDirection(from.X, from.Y, dir);
                    Assert.Equal(dir, Utility.GetGeneralDirection(from, to));
                    Assert.Equal(1, Utility.GetGeneralDistance(from, to));
                }
            }
            Assert.Equal(0, Utility.GetGeneralDistance(new Point(4, 4), new Point(4, 4)));
            Assert.Equal(4, Utility.GetGeneralDistance(new Point(0, 2), new Point(4, 2)));
            // Five steps straight down from row 0 to row 5.
            Assert.Equal(5, Utility.GetGeneralDistance(new Point(0, 0), new Point(0, 5)));
            // A target off the board gives -1.
            Assert.Equal(-1, Utility.GetGeneralDistance(new Point(0, 0), new Point(0, -3)));
        }

        [Fact]
        public void HwhereFindsTheRectangleOfEachColumnShiftedByHalfEveryOtherColumn()
        {
            HGrid even = new HGrid(0, 0, 12, 12, 120, 130, 0);
            HGrid odd = new HGrid(0, 0, 12, 12, 120, 130, 1);

            Assert.Equal(new Point(0, 0), even.hwhere(10, 10));
            Assert.Equal(new Point(1, 0), even.hwhere(130, 70));
            // In the even grid column 1 is shifted down by half a hex (65 of 130), so y 30 lies
            // above its first hex and the miss marker -999 comes back.
            Assert.Equal(new Point(-999, 0), even.hwhere(130, 30));   // above the shifted column
            Assert.Equal(new Point(1, 0), odd.hwhere(130, 30));
            // In the odd grid column 0 is the shifted one, and y 70 still falls in its first hex,
            // which runs from 65 to 195.
            Assert.Equal(new Point(0, 0), odd.hwhere(10, 70));
            // Column 3 is odd, so its rows start 65 lower; y 2*130+65+5 lies 5 pixels into row 2.
            Assert.Equal(new Point(3, 2), even.hwhere(3 * 120 + 5, 2 * 130 + 65 + 5));
            // x beyond the 12 columns is a miss.
            Assert.Equal(new Point(-999, 0), even.hwhere(12 * 120 + 5, 10));

            HGrid big = new HGrid(0, 0, 61, 61, 8, 8, 0);   // kept to 60x60
            // The grid is capped at 60x60, yet (58,59) is still inside it.
            Assert.Equal(new Point(58, 59), big.hwhere(58 * 8 + 1, 59 * 8 + 1));
            // A negative origin is raised to 0.
            Assert.Equal(new Point(0, 0), new HGrid(-50, -50, 2, 2, 120, 130, 0).hpixel(0, 0).Location);   // starts at 0
        }

        [Fact]
        public void AnArmyMarkedUnmovedAtTheStartOfATurnHasItsDivisionsWhereItStands()
        {
            PlayForm.Play("west.scn");
            Army a = Utility.board.getSquare(4, 2).getArmy1();
            // The army is moved to (4,3) and then marked unmoved, as happens at the start of a
            // turn.
            a.MarkMoved(new Point(4, 3), Utility.board.getStrongest());
            a.MarkUnMoved(Utility.board.getStrongest());

            Div d = a.getDivList().GetItem(0);
            // Unmarking sets each division's from and to at the square it now stands on, (4,3),
            // not at its old square (4,2).
            Assert.Equal(new Point(4, 3), d.fromXY);
            Assert.Equal(new Point(4, 3), d.toXY);
            Assert.False(d.isMoved);
        }

        [Fact]
        public void RingFileGivesTheRingsAroundAHexAndTheClosestEnemyComesFromThem()
        {
            PlayForm.Play(0);   // Skirmish: Red in columns 0-2, White in columns 5-7
            // Both ring lists are read from the shipped "ring" file; 0 means success.
            Assert.Equal(0, RingList.ReadRingFile(ref Utility.eringl, ref Utility.oringl));
            foreach (RingList rl in new[] { Utility.eringl, Utility.oringl })
            {
                // 15 rings: ring 0 is just the centre offset (0,0), and ring k holds 6k offsets.
                Assert.Equal(15, rl.Count());
                Assert.Equal(new Point(0, 0), rl.GetItem(0).get(0));
                for (int k = 1; k < 15; k++)
                    Assert.Equal(6 * k, rl.GetItem(k).size());
            }
            for (Utility.HexDir dir = Utility.HexDir.N; dir <= Utility.HexDir.NW; dir++)
                Assert.Contains(Utility.getDirection(3, 0, dir) - new Size(3, 0), Utility.oringl.GetItem(1).ptlist);

            for (int i = 0; i < 100; i++)
            {
                // The result must hold on each of the 100 calls: White at (5,2) finds Red in
                // column 2, and Red at (2,2) finds White in column 5.
                Assert.Equal(2, Utility.GetRingList(5).GetClosestEnemy(ImageHolder.ArmyColor.WHITE, new Point(5, 2)).X);
                Assert.Equal(5, Utility.GetRingList(2).GetClosestEnemy(ImageHolder.ArmyColor.RED, new Point(2, 2)).X);
            }

            string dir0 = Directory.GetCurrentDirectory();
            // The broken files are written in the temp folder so the shipped ring file is never
            // overwritten; finally restores the directory.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            try
            {
                File.Delete("ring");
                // A missing file gives -1, a second list cut off before its end gives -30, and a
                // coordinate that isn't a number gives -12.
                Assert.Equal(-1, RingList.ReadRingFile(ref Utility.eringl, ref Utility.oringl));
                File.WriteAllText("ring", "STARTRINGL\nSTARTRINGI\n0:0\nENDRINGI\nENDRINGL\nSTARTRINGL\n0:0\n");
                Assert.Equal(-20 - 10, RingList.ReadRingFile(ref Utility.eringl, ref Utility.oringl));
                File.WriteAllText("ring", "STARTRINGL\nSTARTRINGI\n0:zero\nENDRINGI\nENDRINGL\n");
                Assert.Equal(-10 - 2, RingList.ReadRingFile(ref Utility.eringl, ref Utility.oringl));
            }
            finally
            {
                File.Delete("ring");
                Directory.SetCurrentDirectory(dir0);
            }
        }

        // opens the battle as Square does, presses Fight until it closes; returns the presses
        static int Fight(DivList atk, DivList def)
        {
            // presses is capped at 5 so that a battle that never closes can't keep the loop
            // running forever.
            int result, presses = 0;
            bool closed = false;
            Battle battle = new Battle(ref atk, "Red", ref def, "White", out result);
            // FormClosing sets closed, which stops the presses as soon as a Fight ends the battle.
            battle.FormClosing += (s, e) => closed = true;
            // Registered before ShowDialog, whose modal loop raises the Idle event that runs the
            // presses.
            PlayForm.OnDialog<Battle>(b =>
            {
                while (!closed && presses < 5)
                {
                    PlayForm.Press(b, "Fight");
                    presses++;
                }
            });
            battle.ShowDialog();
            return presses;
        }

        [Fact]
        public void BattleRoundsAlternateFromTheDefendersUntilOneSideIsGone()
        {
            PlayForm.Start();
            DivList atk = new DivList(), def = new DivList();
            atk.AddDiv(new Div(ImageHolder.ArmyColor.RED, Div.Type.ARM, false, new Point(1, 1)));
            Div inf = new Div(ImageHolder.ArmyColor.WHITE, Div.Type.INF, false, new Point(1, 1));
            inf.setChp(10);
            def.AddDiv(inf);
            int presses = Fight(atk, def);

            // The 10-hp defender can't survive the armour, so the battle ends on the third press.
            Assert.Equal(3, presses);   // defenders fire, attackers fire, Fight ends it
            Assert.Equal(0, def.Length);
            Assert.Equal(1, atk.Length);
            Assert.True(atk.GetItem(0).getChp() < Div.ARM_HP);
        }

        [Fact]
        public void EveryDefenderFiresWhenTheTargetStoodBeforeIt()
        {
            PlayForm.Start();
            DivList atk = new DivList(), def = new DivList();
            for (int i = 0; i < 2; i++)
            {
                Div inf = new Div(ImageHolder.ArmyColor.RED, Div.Type.INF, false, new Point(1, 1));
                inf.setChp(10);
                atk.AddDiv(inf);
                def.AddDiv(new Div(ImageHolder.ArmyColor.WHITE, Div.Type.ARM, false, new Point(1, 1)));
            }
            int presses = Fight(atk, def);

            // Both armour fire in the first round and destroy both 10-hp infantry, so the
            // attackers never fire and the defenders keep full health.
            Assert.Equal(2, presses);   // both armour fire in the defenders' round, Fight ends it
            Assert.Equal(0, atk.Length);
            Assert.Equal(Div.ARM_HP, def.GetItem(0).getChp());
            Assert.Equal(Div.ARM_HP, def.GetItem(1).getChp());
        }
    }
}
