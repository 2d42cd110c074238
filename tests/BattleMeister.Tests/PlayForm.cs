using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleMeister.Tests
{
    // The game's own window, clicked as a player clicks it.
    public class PlayForm : MeisterForm
    {
        public static PlayForm Start()
        {
            // Scenario, ring and log files are opened by relative path, so every start runs from
            // the test output directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            return new PlayForm();
        }

        // intro, the scenario's box (0 Skirmish, 1 Border War), Continue: turn 1 on the map
        public static PlayForm Play(int scen)
        {
            PlayForm f = Start();
            f.Continue();
            f.ClickBox(scen);
            f.Continue();
            return f;
        }

        // the same with a scenario file of the tests in place of the chosen one
        public static PlayForm Play(string file)
        {
            PlayForm f = Start();
            f.Continue();
            Utility.scenario = new Scenario();
            Assert.True(Utility.scenario.load(file));
            f.Continue();
            return f;
        }

        public void ClickAt(int x, int y, MouseButtons button = MouseButtons.Left)
        {
            // The handler is called directly: the form is never shown and no message loop runs.
            OnMouseDown(new MouseEventArgs(button, 1, x, y, 0));
        }

        // a box on the scenario screen (0 Skirmish, 1 Border War)
        public void ClickBox(int scen)
        {
            // Boxes start at y 140 and are one arial14 line plus 8 pixels apart.
            ClickAt(50, 140 + scen * ((int)ImageHolder.arial14.GetHeight() + 8));
        }

        public void MoveTo(int x, int y)
        {
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
        }

        public void Continue()
        {
            // The Continue button is 60 pixels in from the right edge and 35 up from the bottom.
            ClickAt(ClientRectangle.Width - 60, ClientRectangle.Height - 35);
        }

        // the hex of a square as the map shows it now
        public static Rectangle Hex(int col, int row)
        {
            // Which grid is used depends on whether the view's first column is even or odd.
            HGrid h = Utility.dispc % 2 == 0 ? Utility.hgrid : Utility.ogrid;
            return h.hpixel(Utility.mapXtoGrid(col), Utility.mapYtoGrid(row));
        }

        public void ClickArmy(int col, int row)
        {
            Rectangle r = Hex(col, row);
            // An army is clicked near the hex's upper right corner. ClickSquare uses the lower
            // left, which picks the square itself.
            ClickAt(r.Right - 7, r.Y + 7);
        }

        public void ClickSquare(int col, int row, MouseButtons button = MouseButtons.Left)
        {
            Rectangle r = Hex(col, row);
            ClickAt(r.X + 10, r.Bottom - 10, button);
        }

        // runs act on the next dialog of type T once ShowDialog shows it
        public static void OnDialog<T>(Action<T> act) where T : Form
        {
            // The handler removes itself before calling act, so it runs once, and dialogs that act
            // opens do not trigger it again. Call this before the code that calls ShowDialog,
            // because ShowDialog blocks.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                T d = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                if (d == null) return;
                Application.Idle -= idle;
                act(d);
            };
            Application.Idle += idle;
        }

        public static void Press(Form d, string button)
        {
            d.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        public static void MouseClick(Form d, int x, int y)
        {
            // OnMouseClick is protected, so reflection is needed to call it on another form.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(d, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        // what the form shows now
        public Bitmap Shot()
        {
            Bitmap shot = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            using (Graphics g = Graphics.FromImage(shot))
                DrawScreen(g);
            return shot;
        }

        // a checksum of a part of a drawn screen
        public static long Checksum(Bitmap shot, Rectangle r)
        {
            long sum = 0;
            // Only every second pixel in each direction is sampled. The sum may overflow, but only
            // equality between two checksums is used.
            for (int x = r.X; x < r.Right; x += 2)
                for (int y = r.Y; y < r.Bottom; y += 2)
                    sum = sum * 31 + shot.GetPixel(x, y).ToArgb();
            return sum;
        }

        // moves the mouse to p in a dialog; returns a checksum of its two status lines as it has drawn them
        public static long HoverStatus(Form d, Point p, int statusY)
        {
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(d, new object[] { new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0) });
            // This reads the dialog's private "screen" bitmap by name; renaming that field breaks
            // the helper.
            Bitmap screen = (Bitmap)d.GetType().GetField("screen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
            return Checksum(screen, new Rectangle(30, statusY, 400, 50));
        }
    }
}
