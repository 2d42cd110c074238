/*
* IntroScreen.cs
* Initial screen
*/
using System.Drawing;
using System.Windows.Forms;

namespace BattleMeister
{
	/// <summary>
	/// Draws into an off-screen bitmap that DrawScreen copies to the target; UpdateScreen rebuilds
	/// it.
	/// </summary>
	public class IntroScreen
	{
		private const int B_CONT_WIDTH = 100;
		private const int B_CONT_HEIGHT = 50;
		private const int HEADER_Y = 30;
		private const int HEADER_HEIGHT = 60;

		private MyButton continueButton;

		Rectangle clientArea;
		StringFormat hdFormat;
		Rectangle headerArea;
		Bitmap screen;						// bitmap I build and then draw when needed

		public IntroScreen(Rectangle cArea)
		{
			clientArea = cArea;

			headerArea = new Rectangle( 0, HEADER_Y, clientArea.Width, HEADER_HEIGHT );

			hdFormat = new StringFormat();
			hdFormat.Alignment = StringAlignment.Center;
			hdFormat.LineAlignment = StringAlignment.Center;

			// Sized once from the client area, so later size changes aren't reflected.
			screen = new Bitmap( clientArea.Width, clientArea.Height );

			// create the continue button
			this.continueButton = new MyButton( 
				new Rectangle( clientArea.Width - B_CONT_WIDTH - 10, clientArea.Height - B_CONT_HEIGHT - 10, B_CONT_WIDTH, B_CONT_HEIGHT ), 
				ImageHolder.arial14, "Continue", Brushes.Red, Brushes.Black, Brushes.White );

			UpdateScreen( );
		}

		/*
		* On a mouse move, find if we are over the button and redraw if so
		*/
		public void MouseMove( object sender, MouseEventArgs e, Graphics g )
		{
			if ( continueButton.MouseOver( e.X, e.Y ) )
			{
				// Rebuild before drawing, or the old bitmap is shown.
				UpdateScreen( );
				DrawScreen( g );
			}
		}

		/// <summary>
		/// True only when the click lands inside the continue button.
		/// </summary>
		public bool MouseClick( object sender, MouseEventArgs e, Graphics g )
		{
			if ( continueButton.isInButton( e.X, e.Y ) )
				return true;
			else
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

			// Fill the whole bitmap so nothing from the previous frame remains.
			g.FillRectangle( Brushes.LightGray, 0, 0, clientArea.Width, clientArea.Height );

			g.DrawString( "Welcome to BattleMeister", ImageHolder.arial48, Brushes.Blue, headerArea, hdFormat );

			continueButton.drawButton( g );

			g.Dispose( );
		}

		/*
		* Start with the default stuff on the screen
		*/
		public void Start()
		{
			continueButton.SetDefaultTextColor( );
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
