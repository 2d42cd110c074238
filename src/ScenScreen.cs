/*
* ScenScreen.cs
* Lets user select a scenario
*/
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BattleMeister
{
	/// <summary>
	/// Scenario selection screen. UpdateScreen paints into an off-screen bitmap and DrawScreen
	/// copies that bitmap to the window.
	/// </summary>
	public class ScenScreen
	{
		private const int B_CONT_WIDTH = 100;
		private const int B_CONT_HEIGHT = 50;

		private const int COLUMN_TITLE_Y = 60;	// title of each column

		private const int TITLE_WIDTH = 400;	// before this is title, after is description

		private const int NUM_CHECKBOXES = 8;
		private const int CHECKBOX_X = 40;		// where to start the checkboxes
		private const int CHECKBOX_Y = 130;


		private MyButton continueButton;

		List<Scenario> scenList;

		List<MyCheckbox> radioList;		// allow the selection of one of these only

		Rectangle clientArea;
		StringFormat hdFormat;				// how to align header string
		StringFormat hdFormatLeft;

		Rectangle headerArea1;				// area for header (top one)
		Rectangle headerArea2;				// area for header of title (2nd one)
		Rectangle headerArea3;				// area for header of description (2nd one)

		Bitmap screen;						// bitmap I build and then draw when needed

		private int mouseX, mouseY;			// used when creating buttons

		private string baseDir = null;		// directory holding the scenario list

		public ScenScreen(Rectangle cArea, string basedir)
		{
			clientArea = cArea;
			baseDir = basedir;

			headerArea1 = new Rectangle( 0, 0, clientArea.Width, COLUMN_TITLE_Y );
			int titleWidth = TITLE_WIDTH;
			headerArea2 = new Rectangle( 0, COLUMN_TITLE_Y, titleWidth, COLUMN_TITLE_Y );
			// The description column starts 5 px past the title column. For a client width of 1000
			// it spans x = 405, width 595.
			int descWidth = clientArea.Width - titleWidth - 5;
			headerArea3 = new Rectangle( titleWidth + 5, COLUMN_TITLE_Y, descWidth, COLUMN_TITLE_Y );

			hdFormat = new StringFormat();
			hdFormat.Alignment = StringAlignment.Center;
			hdFormat.LineAlignment = StringAlignment.Center;

			hdFormatLeft = new StringFormat();
			hdFormatLeft.Alignment = StringAlignment.Near;
			hdFormatLeft.LineAlignment = StringAlignment.Center;

			// The bitmap is sized once here, so later changes to the client size are not
			// reflected.
			screen = new Bitmap( clientArea.Width, clientArea.Height );

			CreateButtons();

			InitScenList();
		}

		// open file "scenlist.txt",
		// read each scenario file name there into scenList
		// load that scen and put in a MyRadioButton
		// if normal, sets Utility.scenario to null or the first normal one if it is null
		bool InitScenList()
		{
			FileStream scenlist = null;

			int x = CHECKBOX_X;
			int y = CHECKBOX_Y;

			scenList = new List<Scenario>();
			radioList = new List<MyCheckbox>();

			string scenListFile = baseDir + "/scenlist.txt";

			// Cleared so that the first scenario that loads becomes the default. If the list file
			// cannot be opened, it stays null.
			Utility.scenario = null;

			try { scenlist = File.OpenRead( scenListFile ); }
			catch ( Exception e )
			{
				MyLog.WriteLine( "InitScenList: failed to open file " + scenListFile );
				MyLog.WriteLine( "Exception is: " + e.ToString() );
				return false;
			}

			string line;
			bool firstOne = true;
			while ( ( line = Utility.readRealLine( scenlist ) ) != null )
			{
				MyLog.WriteLine( "InitScenList: Got line '" + line + "'" );
				// firstOne is reset for every entry and set again only when this scenario becomes
				// Utility.scenario. As a result only the first loadable entry starts checked.
				firstOne = false;
				Scenario scen = new Scenario();
				string label;
				Brush textBrush;
				if ( !scen.load( line ) )
				{
					// "???" marks a failed load; MouseClick refuses to select such an entry.
					scen.ident = "???";
					MyLog.WriteLine( "failed to read " + line );
					// Shows a modal box for each failed entry, while the constructor is still
					// running.
					MessageBox.Show( "Unable to open scenario file", "BattleMeister",
						MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
					label = line + " read failed";
					textBrush = Brushes.Red;
				}
				else
				{
					label = scen.title + " (normal)";
					if ( Utility.scenario == null )
					{
						firstOne = true;
						Utility.scenario = scen;
					}
					textBrush = Brushes.Blue;
				}

				// Checkboxes and scenList are filled in step. MouseClick and Start rely on index i
				// meaning the same scenario in both.
				radioList.Add( new MyCheckbox( x, y, ImageHolder.arial14, label, Brushes.White, textBrush, Brushes.Red, firstOne ) );

				// Each row is placed one font height plus 8 px below the previous one.
				y += (int)ImageHolder.arial14.GetHeight( ) + 8;
				scenList.Add( scen );
			}

			scenlist.Close( );
			return true;
		}

		#region Buttons ================================================

		// create buttons starting at the button Y (this should be in the lower left corner)
		void CreateButtons()
		{
			// Places the Continue button 10 px in from the bottom and right edges.
			int buttonY = clientArea.Height - B_CONT_HEIGHT - 10;
			this.continueButton = new MyButton( 
				new Rectangle( clientArea.Width - B_CONT_WIDTH - 10, buttonY, 
				B_CONT_WIDTH, B_CONT_HEIGHT ), ImageHolder.arial14, "Continue", Brushes.Red, Brushes.Black, Brushes.White );
		}

		#endregion Buttons

		/*
		* On a mouse move, find if we are over a checkbox or a button
		* and redraw if so
		*/
		public void MouseMove( object sender, MouseEventArgs e, Graphics g )
		{
			bool doDraw = false;

			mouseX = e.X;
			mouseY = e.Y;

			// The loop does not stop at the first hit, so MouseOver runs on every checkbox.
			for ( int i = 0; i < radioList.Count; i++ )
				if ( radioList[i].MouseOver( mouseX, mouseY ) )
					doDraw = true;

			if ( continueButton.MouseOver( e.X, e.Y ) )
			{
				doDraw = true;
			}

			if ( doDraw )
			{
				this.UpdateScreen( );
				this.DrawScreen( g );
			}
		}

		public bool MouseClick( object sender, MouseEventArgs e, Graphics g )
		{
			mouseX = e.X;
			mouseY = e.Y;

			for ( int i = 0; i < radioList.Count; i++ )
				if ( radioList[i].isInCheckbox( mouseX, mouseY ) )
				{
					// Clicking an already checked box or a failed entry changes nothing but still
					// rebuilds the bitmap.
					if ( !radioList[i].isBoxChecked() && scenList[i].ident != "???" )
					{
						// Radio behaviour: all boxes are cleared before the clicked one is
						// checked.
						for ( int j = 0; j < radioList.Count; j++ )
							radioList[j].setChecked( false );
						radioList[i].setChecked( true );
						Utility.scenario = scenList[i];
					}
					UpdateScreen();
					// UpdateScreen only repaints the bitmap; the window shows the change only
					// after DrawScreen is called.
					return false;
				}

			if ( continueButton.isInButton( e.X, e.Y ) )
			{
				// Only a Continue click returns true.
				return true;
			}
			return false;
		}

		/*
		* Draw the screen from the set bitmap
		*/
		public void DrawScreen( Graphics g )
		{
			g.DrawImage( screen, 0, 0 );
		}

		/*
		* Do all the work to draw the screen
		*/
		public void UpdateScreen()
		{
			Graphics g = Graphics.FromImage( screen );

			g.FillRectangle( Brushes.LightGray, 0, 0, clientArea.Width, clientArea.Height );

			g.DrawString( "Select Scenario", ImageHolder.arial18b, Brushes.Blue, headerArea1, hdFormat );
			g.DrawString( "Title", ImageHolder.arial18b, Brushes.Black, headerArea2, hdFormat );
			g.DrawString( "Description", ImageHolder.arial18b, Brushes.Black, headerArea3, hdFormatLeft );

			for ( int i = 0; i < radioList.Count; i++ )
				radioList[i].drawCheckbox( g );

			// 405 equals TITLE_WIDTH + 5 but is not derived from it, so changing TITLE_WIDTH does
			// not move these lines.
			int x = 405;
			int y = headerArea3.Y + 70;
			if ( Utility.scenario != null )
			{
				for ( int i = 0; i < Utility.scenario.desclist.Count; i++ )
				{
					g.DrawString( Utility.scenario.desclist[i], ImageHolder.arial14, Brushes.Blue, x, y );
					// Fixed 20 px step, independent of the font height.
					y += 20;
				}
			}

			continueButton.drawButton( g );

			g.Dispose( );
		}

		/*
		* Start with the default stuff on the screen
		*/
		public void Start()
		{
			continueButton.SetDefaultTextColor( );

			for ( int i = 0; i < radioList.Count; i++ )
			{
				// Reference comparison re-syncs the checks with Utility.scenario, which may have
				// been set elsewhere.
				radioList[i].setChecked( scenList[i] == Utility.scenario );
				radioList[i].SetDefaultTextColor( );
			}
		}

		/*
		* Do anything we don't want to remember when we come back to
		* this screen
		*/
		public void Finish()
		{

		}
	}
}
