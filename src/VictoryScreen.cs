/*
 * Shows a victory screen. It draws into an offscreen bitmap and copies that bitmap to the window
 * when DrawScreen is called. SetVictory stores the winner's colour, name and turn but does not
 * redraw. Start, or a mouse move over the button, must follow SetVictory for the text to show
 * those values. MouseClick only reports whether Continue was hit and leaves the response to the
 * caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BattleMeister
{
    public class VictoryScreen
    {
        private const int B_CONT_WIDTH = 100;
        private const int B_CONT_HEIGHT = 50;
        private const int HEADER_Y = 30;
        private const int HEADER_HEIGHT = 70;
        private const int MESSAGE1_Y = 120;
        private const int MESSAGE1_HEIGHT = 50;

        private MyButton continueButton;
        private Rectangle clientArea;
        private StringFormat hdFormat;
        private Rectangle headerArea;
        private Rectangle messageArea;
        private Bitmap screen;
        /// <summary>
        /// The winner name, brush and turn default to "", black and 0 until SetVictory sets them.
        /// </summary>
        string winnerName;
        Brush winnerBrush;
        int turn;

        public VictoryScreen(Rectangle cArea)
        {
            clientArea = cArea;
            headerArea = new Rectangle(0, HEADER_Y, clientArea.Width, HEADER_HEIGHT);
            messageArea = new Rectangle(0, MESSAGE1_Y, clientArea.Width, MESSAGE1_HEIGHT);
            winnerName = "";
            winnerBrush = Brushes.Black;

            hdFormat = new StringFormat();
            hdFormat.Alignment = StringAlignment.Center;
            hdFormat.LineAlignment = StringAlignment.Center;

            // The bitmap is sized once from the client area passed in, so later size changes are
            // not reflected.
            screen = new Bitmap(clientArea.Width, clientArea.Height);
            // Continue sits in the bottom-right corner with a 10-pixel margin; e.g. for an 800x600
            // area it spans x 690 to 790 and y 540 to 590.
            continueButton = new MyButton(
                new Rectangle(clientArea.Width - B_CONT_WIDTH - 10, clientArea.Height - B_CONT_HEIGHT-10, B_CONT_WIDTH, B_CONT_HEIGHT),
                ImageHolder.arial14,
                "Continue",
                Brushes.Red,
                Brushes.Black,
                Brushes.White);

            UpdateScreen();
        }

        public void MouseMove(object sender, MouseEventArgs e, Graphics g)
        {
            // The screen is rebuilt and copied to the window only when MouseOver returns true.
            if(continueButton.MouseOver(e.X, e.Y))
            {
                UpdateScreen();
                DrawScreen(g);
            }
        }

        public Boolean MouseClick(object sender, MouseEventArgs e, Graphics g)
        {
            if (continueButton.isInButton(e.X, e.Y)) return true; else return false;
        }

        public void DrawScreen(Graphics g)
        {
            g.DrawImage(screen, 0, 0);
        }

        public void UpdateScreen()
        {
            Graphics myg;

            // The Graphics drawn on the bitmap is disposed at the end, while the bitmap itself is
            // kept for DrawScreen.
            myg = Graphics.FromImage(screen);
            myg.FillRectangle(Brushes.OliveDrab, 0, 0, clientArea.Width, clientArea.Height);
            myg.DrawString("Victory!", ImageHolder.arial48, winnerBrush, headerArea, hdFormat);
            string msg = winnerName + " won on turn " + turn;
            myg.DrawString(msg, ImageHolder.arial24, winnerBrush, messageArea, hdFormat);
            continueButton.drawButton(myg);
            myg.Dispose();
        }

        public void Start()
        {
            UpdateScreen();
        }

        public void Finish() { }

        public void SetVictory(ImageHolder.ArmyColor ac, int tn, AllianceList al)
        {
            winnerBrush = ImageHolder.ArmyColorToBrush(ac);
            turn = tn;
            Player p = al.get_player(ac);
            // A colour with no matching player is shown as "Unknown", though the text still uses
            // that colour's brush.
            if (p != null)
                winnerName = p.name;
            else
                winnerName = "Unknown";
        }

    }
}
