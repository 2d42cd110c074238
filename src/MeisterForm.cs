/**
 * DESCRIPTION:
 *  This file provides the main Form for BattleMeister.
 *  The Form implements multiple sub-screens, to handle the large
 *  number of options presented to the user and the large selection
 *  of actions required.  This one handles display and provides the
 *  most basic screen construction and user actions.
 **/

using System;
using System.Linq;
using System.Windows.Forms;

using System.Drawing;

namespace BattleMeister
{
    /**
     * BattleMeister Form
     */
    public partial class MeisterForm : Form
    {
        /* data */
		/* offset if doing shadow page updates */
		private const int PBXOFF = 0;
		private const int PBYOFF = 0;

        /* one state per sub-screen */
        public enum GameState { INTRO, SCENARIO, MAP, BUILD, SPLIT, COMBAT, VICTORY, INVALID };
        /// <summary>
        /// Every dispatch below switches on this; SPLIT, COMBAT and INVALID have no sub-screen and
        /// fall to the default branches.
        /// </summary>
        public GameState gameState;

        /* subscreens */
        private IntroScreen introScreen;            /* intro */
        private ScenScreen scenScreen;              /* select scenario */
        private BuildScreen buildScreen;            /* build/Split army */
        private MapScreen mapScreen;                /* display battlefield */
        private VictoryScreen victoryScreen;        /* victory or draw */

        /* form data */
        public Parms parms;
        public UnitList unlist;

        /*******************/
        /*** constructor ***/
        /*******************/
        public MeisterForm()
        {
            InitializeComponent();
            // Environment.Exit ends the process with code 1 and does not return, so the form is
            // never shown when images, sounds or fonts failed to load.
            if (!init())
            {
                Application.Exit();
                System.Environment.Exit(1);  /* abnormal termination */
            }

            /* return to caller */
            MyLog.WriteLine("MeisterForm:3: board loaded from scenario file");
        }

        /**
         * do some local intialization:
         **/
        private bool init()
        {
            /* start the timer since we begin execution! :-)  */
            Utility.StartMilliSeconds();

            /* open the log file :-) */
            MyLog.open();

            /* loading image files, open them all! :-) */
            MyLog.WriteLine("init:1: calling LoadImages at ms=" + Utility.GetNowMilliseconds());
            // Each loader returns null on success and an error message otherwise. The first
            // failure stops init, so the later resources are not loaded. The log is opened above
            // first so these failures can be recorded.
            String images_rv;
            if ((images_rv = ImageHolder.LoadImages()) != null)
            {
                MyLog.WriteLine("init: LoadImages failed: " + images_rv);
                return false;
            }

            /* loading sounds */
            MyLog.WriteLine("init:2: calling LoadSounds");
            String sounds_rv;
            if ((sounds_rv = ImageHolder.LoadSounds()) != null)
            {
                MyLog.WriteLine("init: LoadSounds failed: " + sounds_rv);
                return false;
            }

            /* loading fonts */
            String fonts_rv;
            if ((fonts_rv = ImageHolder.LoadFonts()) != null)
            {
                MyLog.WriteLine("init: LoadFonts failed: " + fonts_rv);
                return false;
            }

            /* compute the xy center positions, for each hex, we could be doing this a lot... */
            MyLog.WriteLine("init:1.5: creating even grid");
            // Two 12 by 12 grids at the origin with the same square size. They differ only in
            // which columns drop by half a square: columns 1, 3, ... here, and columns 0, 2, ...
            // in ogrid.
            Utility.hgrid = new HGrid(0, 0, 12, 12,
                Square.SQUARE_WIDTH,
                Square.SQUARE_HEIGHT, 0 /* even */);

            /* compute the xy center positions, for each hex, we could be doing this a lot... */
            MyLog.WriteLine("init:1.8: creating even grid");
            Utility.ogrid = new HGrid(0, 0, 12, 12,
                Square.SQUARE_WIDTH,
                Square.SQUARE_HEIGHT, 1 /* odd */);

			/* read ring defs into thyeir repective static lists */
			RingList.ReadRingFile(ref Utility.eringl, ref Utility.oringl);

            /* set null state for army pointer during combat */
            Utility.dispr = 0;
            Utility.dispc = 0;
            Utility.currentArmy = null;

            /* note that the game begins not over */
            Utility.gameOver = false;
      
            /* create static pages for each substate */
            introScreen = new IntroScreen(this.ClientRectangle);
            // The sub-screens are built once here and reused, each sized from the client area as
            // it is at construction time. Start and Finish bracket each visit to a screen.
            scenScreen = new ScenScreen(this.ClientRectangle, ".");
            buildScreen = new BuildScreen(this.ClientRectangle);
            mapScreen = new MapScreen(this.ClientRectangle);
            victoryScreen = new VictoryScreen(this.ClientRectangle);

             /* the initial state is intro */
            gameState = GameState.INTRO;

            /* create a board from the board data section; it'll get loaded later */
            MyLog.WriteLine("init:2: calling new Board() at ms=" + Utility.GetNowMilliseconds());
            if ((Utility.board = new Board(new Rectangle(MapScreen.MAPV_X, MapScreen.MAPV_Y,
				    MapScreen.MAPV_WIDTH, MapScreen.MAPV_HEIGHT))) == null)
            {
                MyLog.WriteLine("failed to allocate Board");
                return false;
            }

            /* finish initializing - return to caller */
            return true;
        }
        /**
         * select a new scenario from open STARTUP dialog box,
         * and load in the scenario data
         **/
        public bool selectScenario()
        {
            /* initialize parms local to this class */
            this.parms = Parms.copy(Utility.scenario.parms);

            /* initialize alliances */
            Utility.allist = AllianceList.copy(Utility.scenario.allist);

            /* load the board - saved squares into new duplicate board copy */
            if (!Utility.scenario.loadBoard(Utility.board))
            {
                MyLog.WriteLine("failed to load Board");
                MessageBox.Show("Unable to load board from scenario file",
                    "BattleMeister", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            /* compute the xy center positions, for each hex, we could be doing this a lot... */
            /* NOTE: +4 on each here to make sure the user can't move off the map;
             * if a 'hot' oversize square occcurs, the borders just collapse into one! :-) */
            Utility.stratGrid = new HGrid(MapScreen.STRATMAP_X, MapScreen.STRATMAP_Y, Utility.board.getWmax()+4, Utility.board.getHmax()+4,  Board.STRAT_SQ_WIDTH, Board.STRAT_SQ_WIDTH, 0);

            /* success - we're through, so return to caller */
            return true;
        }

        /**
         * update the screen of the current sub-screen
         **/
        public void UpdateScreen()
        {
            // SPLIT and COMBAT have no case here, so they reach default, which fills the whole
            // client area with black.
            switch (this.gameState)
            {
                case GameState.INTRO: introScreen.UpdateScreen(); break;
                case GameState.SCENARIO: scenScreen.UpdateScreen(); break;
                case GameState.MAP: mapScreen.UpdateScreen(); break;
                case GameState.BUILD: buildScreen.UpdateScreen(); break;
                case GameState.VICTORY: victoryScreen.UpdateScreen(); break;
                default:
                    MyLog.WriteLine("Form1.UpdateScreen: Unknown state");
                    Graphics g = this.CreateGraphics();
                    g.FillRectangle(Brushes.Black, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
                    g.Dispose();
                    break;
            }
        }

        /**
         * draw screen, in given g
         **/
        public void DrawScreen(System.Drawing.Graphics g)
        {
            // Unlike UpdateScreen, an unhandled state here is only logged and nothing is drawn.
            switch (gameState)
            {
                case GameState.INTRO: introScreen.DrawScreen(g); break;
                case GameState.SCENARIO: scenScreen.DrawScreen(g); break;
                case GameState.MAP: mapScreen.DrawScreen(g); break;
                case GameState.BUILD: buildScreen.DrawScreen(g); break;
                case GameState.VICTORY: victoryScreen.DrawScreen(g); break;
                default:
                    MyLog.WriteLine("Form1.DrawScreen: Unknown state");
                    break;
            }
        }

        /**
         * draw screen onto a new graphics container for this form
         **/
        public void DrawScreen()
        {
            // This Graphics is created here, so it is disposed here; the Paint handler instead
            // draws on the one it is given.
            Graphics g = this.CreateGraphics();

            DrawScreen(g);

            g.Dispose();

            /* return to caller */
        }

        /* handle the user's mouse button hit */
        private void MeisterForm_MouseDown(object sender, MouseEventArgs e)
        {
            int rv;
            // One Graphics serves the whole click and is disposed at the end. Every transition
            // below runs Finish on the old screen, sets gameState, calls Start on the new one,
            // then redraws. gameState must be set before DrawScreen, because DrawScreen dispatches
            // on it.
            Graphics g = this.CreateGraphics();

            switch (gameState)
            {
                case GameState.INTRO:
                    if (introScreen.MouseClick(sender, e, g))
                    {
                        introScreen.Finish();
                        gameState = GameState.SCENARIO;
                        // Cleared each time a new game starts from the intro screen.
                        Utility.gameOver = false;
                        scenScreen.Start();
                        DrawScreen();
                    }
                    break;
                case GameState.SCENARIO:
                    // A false result also redraws, and the scenario screen stays active.
                    if (scenScreen.MouseClick(sender, e, g))
                    {
                        /* load selected scenario */
                        if (!selectScenario())
                        {
                            // A scenario that fails to load ends the process with code 1.
                            Application.Exit();
                            System.Environment.Exit(1);  /* abnormal termination */
                        }

                        scenScreen.Finish();
                        gameState = GameState.MAP;
                        mapScreen.Start(true);              /* true means extant map */
                        DrawScreen();
                    }
                    else
                        DrawScreen();   /* 'exit' selected - just return to caller */
                    break;
                // MouseClick returns 1, -1 or -2 for the actions below; any other value leaves the
                // map screen active, with no redraw here.
                case GameState.MAP:
                    /* let the map screen handle the mousedown as it likes */
                    rv = mapScreen.MouseClick(sender, e, g);

                    /* 1: victory for one side, go back to intro */
                    if (rv == 1)
                    {
                        mapScreen.Finish();
                        gameState = GameState.VICTORY;
                        victoryScreen.SetVictory(
                            mapScreen.winSide, mapScreen.turn, Utility.allist);
                        victoryScreen.Start();
                        DrawScreen();
                    }

                    /* -1: B for build army... */
                    else if (rv == -1)
                    {
                        /* for building, we need the subject hex */
                        int row = -1;
                        int col = -1;
                        // Both start at -1. The square is read while the map screen is still
                        // active, before Finish is called.
                        mapScreen.GetCurrentSquare(ref row, ref col);

                        mapScreen.Finish();
                        gameState = GameState.BUILD;
                        buildScreen.Start(row, col);
                        DrawScreen();
                    }

                    /* -2: time for computer's turn */
                    else if (rv == -2)
                    {
                        // The computer turn draws with this click's Graphics, and the state does
                        // not change.
                        mapScreen.ComputerTurn(g);
                    }
                    break;
                case GameState.BUILD:
                    /* let the screen handle the mousedown as it likes, see if it's done */
                    if (buildScreen.MouseClick(sender, e, g))
                    {
                        buildScreen.Finish();
                        gameState = GameState.MAP;
                        mapScreen.Start(false);       /* false means NEW map */
                        DrawScreen();
                    }
                    break;
                case GameState.VICTORY:
                    if (victoryScreen.MouseClick(sender, e, g))
                    {
                        victoryScreen.Finish();
                        // Victory returns to the intro screen, which closes the cycle of states.
                        gameState = GameState.INTRO;
                        introScreen.Start();
                        DrawScreen();
                    }
                    break;
                default:
                    MyLog.WriteLine("Form1.MouseDown: Unknown state");
                    break;
            }

            /* all done  - we're all finished, so clean up and return to caller */
            g.Dispose();
        }

        /* handle the user's mouse movement */
        private void MeisterForm_MouseMove(object sender, MouseEventArgs e)
        {
            // A Graphics is created and disposed on every mouse move.
            Graphics g = this.CreateGraphics();

            switch (gameState)
            {
                case GameState.INTRO: introScreen.MouseMove(sender, e, g); break;
                case GameState.SCENARIO: scenScreen.MouseMove(sender, e, g); break;
                case GameState.MAP: mapScreen.MouseMove(sender, e, g); break;
                case GameState.BUILD: buildScreen.MouseMove(sender, e, g); break;
                case GameState.VICTORY: victoryScreen.MouseMove(sender, e, g); break;
                default:
                    MyLog.WriteLine("Form1.MouseMove: Unknown state");
                    break;
            }

            g.Dispose();
        }

        /* draw the sceen in response to Windows OS */
        private void MeisterForm_Paint(object sender, PaintEventArgs e)
        {
            // This Graphics is supplied by the paint event, so it is not disposed here.
            Graphics g = e.Graphics;

            DrawScreen(g);
        }
    }
}
