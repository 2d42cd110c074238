/*
 * Opens the split dialog on an army, selects two of its three divisions and moves them with a
 * right click on a neighbouring square. The dialog handler has to be registered before the click,
 * because ShowDialog blocks and the handler only runs on Application.Idle while the modal dialog
 * is up.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace BattleMeister.Tests
{
    public class MoveTests
    {
        [Fact]
        public void SelectedDivisionsMoveToAnyOfTheSixNeighbours()
        {
            PlayForm f = PlayForm.Play("west.scn");
            // the weakest healthy division (#10) comes selected; select the mechanized one (#12) too
            long over10 = 0, over11 = 0;
            // Registered before ClickArmy, which opens the dialog modally and returns only once
            // Move Selected has closed it.
            PlayForm.OnDialog<ArmySplit>(d =>
            {
                over10 = PlayForm.HoverStatus(d, new Point(52, 62), 165);
                over11 = PlayForm.HoverStatus(d, new Point(102, 62), 165);
                PlayForm.MouseClick(d, 152, 62);
                PlayForm.Press(d, "Move Selected");
            });
            f.ClickArmy(4, 2);
            // The two checksums were taken 50 pixels apart, over #10 and over #11.
            Assert.NotEqual(over10, over11);   // the status names the infantry division under the mouse

            // Each of the six directions from N to NW must be marked movable; (2,2), two columns
            // away, must not be.
            for (Utility.HexDir dir = Utility.HexDir.N; dir <= Utility.HexDir.NW; dir++)
                Assert.True(Utility.board.getSquare(Utility.getDirection(4, 2, dir)).getCanMove(), dir.ToString());
            Assert.False(Utility.board.getSquare(2, 2).getCanMove());

            f.ClickSquare(3, 2, MouseButtons.Right);

            DivList moved = Utility.board.getSquare(3, 2).getArmy1().getDivList();
            Assert.Equal(2, moved.Length);
            Assert.NotNull(moved.Find(10));
            Assert.NotNull(moved.Find(12));
            Assert.True(moved.areAllDivisionsMoved());
            // #11 was left unselected, so it stays behind in the army at (4,2).
            Assert.NotNull(Utility.board.getSquare(4, 2).getArmy1().find(11));
        }
    }
}
