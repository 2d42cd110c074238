using System;
using System.IO;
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
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            return new PlayForm();
        }

        // intro, the scenario's box (0 Skirmish, 1 Border War), Continue: turn 1 on the map
        public static PlayForm Play(int scen)
        {
            PlayForm f = Start();
            f.Continue();
            f.ClickAt(50, 140 + scen * ((int)ImageHolder.arial14.GetHeight() + 8));
            f.Continue();
            return f;
        }

        public void ClickAt(int x, int y, MouseButtons button = MouseButtons.Left)
        {
            OnMouseDown(new MouseEventArgs(button, 1, x, y, 0));
        }

        public void Continue()
        {
            ClickAt(ClientRectangle.Width - 60, ClientRectangle.Height - 35);
        }
    }
}
