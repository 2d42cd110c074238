/*
 * Shows the purchase screen for one board square and lays that square's divisions out in a row of
 * 16 slots. Start must run first: it reads the square's army, owner colour and player, then fills
 * the slots and draws. MouseClick handles the build buttons, which charge the player and place a
 * new unit in the last slot. Continue copies the active slots back into divPerm and returns true.
 * Finish then writes divPerm to the square, creating the army when needed or dropping it when
 * empty. Drawing goes to an off-screen bitmap that DrawScreen copies onto the caller's Graphics.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BattleMeister
{
	public class BuildScreen
	{
		private const int B_CONT_WIDTH = 100;
		private const int B_CONT_HEIGHT = 50;
		private const int B_BUILD_WIDTH = 250;
		private const int B_BUILD_HEIGHT = 50;
		
		/// <summary>
		/// Slot i is drawn at x = 50 + 50i on one row at y = 150, so 16 slots span x 50 to 800.
		/// </summary>
		public  const int NUM_BOXES = 16;

		private MyButton continueButton;
		private MyButton buildInfButton;
		private MyButton buildMechButton;
		private MyButton buildArmButton;
		private DivList divPerm;		// doesn't get cleared at start
		/// <summary>
		/// Existing divisions fill slots from 0 upward; only the last slot takes a newly built
		/// unit.
		/// </summary>
		private BattleDiv[] bdA;
		private System.Drawing.Rectangle clientArea;
		private Rectangle headerArea1;
		private Bitmap screen;
		private StringFormat hdFormat;
		private String statusLine1 = "";	// mouse over text
		private String statusLine2 = "";	// causualty html
	    private Point statusPt1;
	    private Point statusPt2;
	    private int mouseX;
	    private int mouseY;
	    private int boardX;
	    private int boardY;
	    private Rectangle rlast;
	    private ImageHolder.ArmyColor _movcolor;
	    private Player ownPlayer;
		private string sideName = "unknown";
		
		public BuildScreen(Rectangle cArea)
		{
			this.clientArea = cArea;
			this.headerArea1 = new Rectangle(0, 10, clientArea.Width, 40);
			statusPt1 = new Point(30, 485);
			statusPt2 = new Point(30, 510);
			hdFormat = new StringFormat();
			hdFormat.Alignment = StringAlignment.Center;
			hdFormat.LineAlignment = StringAlignment.Center;
			boardX = -1;
			boardY = -1;
			// The yellow frame marks the build slot: slot 15 sits at (800, 150), so the frame is
			// at (795, 145), 50×60.
			this.rlast = new Rectangle(GetUnitX(NUM_BOXES-1)-5, GetUnitY(NUM_BOXES-1)-5, 50, 60);
			this.screen = new Bitmap(clientArea.Width, clientArea.Height);
			CreateButtons();
		}
		
		public void Start(int bdX, int bdY)
		{
			this.boardX = bdX;
			this.boardY = bdY;
			// Each start resets the list, colour and slots, so nothing carries over from a
			// previous square.
			divPerm = new DivList();
			_movcolor = ImageHolder.ArmyColor.INVALID;
			sideName = "unknown";
			this.bdA = new BattleDiv[NUM_BOXES];
			// With bad coordinates only a log line is written; slots stay empty and ownPlayer
			// keeps whatever an earlier Start set.
			if (boardX < 0 || boardY < 0)
			{
				MyLog.WriteLine("BuildScreen.Start: boardX="+boardX+", boardY="+boardY+" invalid!");
			}
			else {
				Square sq = Utility.board.getSquare(boardX, boardY);
				if (sq == null)
				{
					MyLog.WriteLine("BuildScreen.Start: boardX="+boardX+", boardY="+boardY+" no square!");
				}
				else {
					// Without an army, the square's own colour decides who builds, and divPerm
					// stays a new empty list.
					Army a = sq.getArmy1();		// null means no army, no perm
					if (a == null)
					{
						_movcolor = sq.own;
					}
					else {
						_movcolor = a.own;
						divPerm = a.getDivList();
					}
					ownPlayer = Utility.allist.get_player(_movcolor);
					if (ownPlayer != null)
						sideName = ownPlayer.name;
					else
						sideName = "Unknown";

					MyLog.WriteLine("BuildScreen.Start:2: movcolor="+_movcolor+", sideName='"+sideName+"'");
					
					LoadBatDivArray(divPerm);
					UpdateScreen();
				}
			}
		}
		
		public void Finish()
		{
			Square sq = Utility.board.getSquare(boardX, boardY);
			if (sq == null)
			{
				MyLog.WriteLine("BuildScreen.Finish: boardX="+boardX+", boardY="+boardY+" no square!");
			}
			else {
				Army a = sq.getArmy1();
				
				// An empty list after Continue removes any army from the square.
				if (divPerm.Length < 1)
				{
					// we had none and we now have none, just free the army
					if (a != null)
						sq.setArmy1(null);
				}
				else {
					// A new army is created only when there was none; in either case its bitmap is
					// rescaled against the board's strongest army.
					if (a == null)
					{
						a = new Army(_movcolor, Utility.GetNextId(), sq, divPerm, Utility.board.StrongestArmy());
						sq.setArmy1(a);
					}
					a.setArmyBitmap(Utility.board.StrongestArmy());
				}
			}
		}
		
		private void CreateButtons()
		{
			int startY = 400;
			int dY = 60;

			continueButton = new MyButton(new Rectangle(clientArea.Width - B_CONT_WIDTH - 10, clientArea.Height - B_CONT_HEIGHT - 10, B_CONT_WIDTH, B_CONT_HEIGHT), ImageHolder.arial14, "Continue", Brushes.Red, Brushes.Black, Brushes.White);
			buildInfButton = new MyButton(new Rectangle(clientArea.Width - B_BUILD_WIDTH - 10, startY, B_BUILD_WIDTH, B_BUILD_HEIGHT), ImageHolder.arial14, "Build Infantry ($"+Div.INF_COST+")", Brushes.Red, Brushes.Black, Brushes.White);
			buildMechButton = new MyButton(new Rectangle(clientArea.Width - B_BUILD_WIDTH - 10, startY+dY, B_BUILD_WIDTH, B_BUILD_HEIGHT), ImageHolder.arial14, "Build Mechanized ($"+Div.MECH_COST+")", Brushes.Red, Brushes.Black, Brushes.White);
			buildArmButton = new MyButton(new Rectangle(clientArea.Width - B_BUILD_WIDTH - 10, startY+dY*2, B_BUILD_WIDTH, B_BUILD_HEIGHT), ImageHolder.arial14, "Build Armor ($"+Div.ARM_COST+")", Brushes.Red, Brushes.Black, Brushes.White);
		}
		
		/// <summary>
		/// Returns the largest strength among filled slots, or 0 when all are empty; inactive
		/// filled slots are counted too.
		/// </summary>
		public int bdaStrongest()
		{
			int strTemp;
			int maxStrength = 0;
			for (int i = 0;  i < NUM_BOXES; i ++)
			{
				if (bdA[i] == null)
					continue;
				strTemp = bdA[i].getStrength();
				if (strTemp > maxStrength)
					maxStrength = strTemp;
			}
			
			return maxStrength;
		}
		
		// return true when done (Continue button pressed)
		public bool MouseClick(object sender, MouseEventArgs e, Graphics g)
		{
			// don't care if button up/down, just if mouse point is in one of our buttons
			mouseX = e.X;
			mouseY = e.Y;
					
			// Continue is the only way this returns true, and the slots are copied to divPerm
			// first so Finish sees the result.
			if (continueButton.isInButton(e.X, e.Y) == true)
			{
				UnloadBatDivList(ref divPerm);	// copy screen array to permanent division list
				return true;		// the only exit from the OOBUI
			}
			
			
			// Any build click recomposes and redraws the screen, even when BuildNewUnit refused
			// with a message box.
			if (buildInfButton.isInButton(e.X, e.Y) == true || 
				buildMechButton.isInButton(e.X, e.Y) == true || 
				buildArmButton.isInButton(e.X, e.Y) == true)
			{
				if (buildInfButton.isInButton(e.X, e.Y))
					BuildNewUnit(Div.Type.INF, bdaStrongest());
				else if(buildMechButton.isInButton(e.X, e.Y))
					BuildNewUnit(Div.Type.MECH, bdaStrongest());
				else if(buildArmButton.isInButton(e.X, e.Y))
					BuildNewUnit(Div.Type.ARM, bdaStrongest());
					
				UpdateScreen();
				DrawScreen(g);
			}
			
			return false;
		}
		
		public void MouseMove(object sender, MouseEventArgs e, Graphics g)
		{
			Point p = new Point(e.X, e.Y);
			BattleDiv b;
			int idxf = LocInArray(p);
			if (idxf != -1)
			{
				b = bdA[idxf];
				Div d = b.GetDiv();
				UpdateStatus("Division #" + b.GetId() + " (" + b.GetChp() + "/" + b.GetMhp() + " hp)", sideName + " " + d.getTypeString() + " Division", true, g);
			}
			else
				UpdateStatus("", "", true, g);
		}

		// anybody can build, not just the original owner
		public void BuildNewUnit(Div.Type uType, int strongest)
		{
			// Because new units only go into the last slot, at most one unit can be built per
			// Start unless something clears that slot.
			if (bdA[NUM_BOXES-1] != null)
			{
				System.Windows.Forms.MessageBox.Show("No room to add a division!", "BattleMeister", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else {
				int unitCost = Div.GetUnitCost(uType);
				if (ownPlayer.money < unitCost)
				{
					System.Windows.Forms.MessageBox.Show("Not enough money to buy unit!", "BattleMeister", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else {
					// Money is deducted and the square's build count rises only after both the
					// room check and the cost check pass.
					ownPlayer.AdjustMoney(-unitCost);
					Div d = new Div(_movcolor, uType, true, new Point(boardX, boardY));
					
					// fullFlag false lets BattleDiv choose half alpha when the new Div counts as
					// moved.
					BattleDiv b = new BattleDiv(d, GetUnitX(NUM_BOXES-1), GetUnitY(NUM_BOXES-1), false, strongest);
					b.SetActive(true);
					bdA[NUM_BOXES-1] = b;
					Square sqr = Utility.board.getSquare(boardX, boardY);
					sqr.numBuilds ++;
				}
			}
		}
			
		/// <summary>
		/// Returns the first filled, active slot whose bitmap contains the point, or -1.
		/// </summary>
		private int LocInArray(Point p)
		{
			for (int i = 0;  i < NUM_BOXES;  i ++)
			{
				BattleDiv b = bdA[i];
				if (b != null)
				{
					if (b.LocInUnit(p) == true && b.GetActive() == true)
						return i;
				}
			}
			
			return -1;
		}

		public void UpdateScreen()
		{
			MyLog.WriteLine("BuildScreen.UpdateScreen: start at ms="+Utility.GetNowMilliseconds());
			Graphics g = Graphics.FromImage(screen);
			g.FillRectangle(Brushes.OliveDrab, 0, 0, clientArea.Width, clientArea.Height);
			g.DrawRectangle(Pens.Yellow, rlast);
			BattleDiv bdiv;
		    for (int i = 0;  i < NUM_BOXES;  i ++)
		    {
				bdiv = bdA[i];
				if (bdiv != null && bdiv.GetActive() == true)
				{
		        	bdiv.draw(g);
				}
		    }
			g.DrawString(statusLine1, ImageHolder.arial14, Brushes.Black, statusPt1);
			g.DrawString(statusLine2, ImageHolder.arial14, Brushes.Black, statusPt2);
			
			Rectangle r = new Rectangle(0, 5, clientArea.Width, 35);
			g.DrawString("Build Unit(s) at " + boardX + "," + boardY, ImageHolder.arial24, Brushes.Black, r, hdFormat);
			
			r = new Rectangle(0, 55, clientArea.Width, 35);
			// The money line is read from ownPlayer each redraw, so a purchase shows up on the
			// next UpdateScreen.
			g.DrawString("Money available: $" + ownPlayer.money, ImageHolder.arial24, Brushes.Black, r, hdFormat);
					
			continueButton.drawButton(g);
			buildInfButton.drawButton(g);
			buildMechButton.drawButton(g);
			buildArmButton.drawButton(g);
			g.Dispose();
		}
		
		// copy the off-screen bitmap onto the given graphics
		public void DrawScreen(Graphics g)
		{
			g.DrawImage(screen, 0, 0);
		}
		
		// perml = permanent list of units at this location
		private void LoadBatDivArray(DivList perml)
		{
			int gx;
			int gy;
			
			int maxStrength = perml.strongestCombatValue();
			// An empty square gives 0, and 100 is used instead so unit sizing has a nonzero
			// reference.
			if (maxStrength < 1)
				maxStrength = 100;
				
			MyLog.WriteLine("LoadBatDivA:1: permlen="+perml.Length);
			for (int i = 0;  i < perml.Length;  i ++)
			{
				gx = GetUnitX(i);
				gy = GetUnitY(i);
				bdA[i] = new BattleDiv(perml.GetItem(i), gx, gy, false, maxStrength); // den will scale smaller boxes
				bdA[i].SetActive(true);
			}
		}
		
		// we have all the battle units, so now update the division list
		
		private void UnloadBatDivList(ref DivList perml)
		{
			// The list is cleared and refilled in slot order, so a newly built unit in slot 15
			// ends up after the existing ones.
			perml.Clear();
			BattleDiv b;
			for (int i = 0;  i < NUM_BOXES;  i ++)
			{
				b = bdA[i];
				if (b != null && b.GetActive() == true)
					perml.AddDiv(b.GetDiv());
			}
		}
		
		// draw a mouse-over-related info, i.e., to the left of the picture one line, to the right another
		public void UpdateStatus(String value1, String value2, bool drawFlag, Graphics g)
		{
			string sav1 = statusLine1;
			string sav = statusLine2;
			statusLine1 = value1;
			statusLine2 = value2;
			// The redraw is skipped when neither line changed, so repeated moves over the same
			// unit or empty ground draw nothing.
			if (drawFlag && (!statusLine1.Equals(sav1) || !statusLine2.Equals(sav)))
			{
				UpdateScreen();
				DrawScreen(g);
			}
		}

		private int GetUnitX(int i)
		{
			return 50 + i*50;
		}
		
		private int GetUnitY(int i)
		{
			// Every slot shares one row, so y does not depend on the index.
			return 150;
		}
	}
}
