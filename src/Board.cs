/***********************
*
*	class Board
*
*   Represents all the squares in a board, and interacts with them
*	Does not directly draw bitmaps, very little bitmap load code in here
*
***********************/

namespace BattleMeister
{
	using System.Drawing;
	
	/// <summary>
	/// A fixed 10x10 grid of Squares of which only the first wmax columns and hmax rows are in
	/// play. The constructor, reset and deSelectAllArmy touch the whole grid; the other loops stop
	/// at wmax and hmax.
	/// </summary>
	public class Board
	{
		/// <summary>
		/// Only PERC_75 is evaluated by CheckWinner; ALL_CITIES and other values log and return no
		/// winner.
		/// </summary>
		public enum VICTORY
		{
			PERC_75,
			ALL_CITIES,
			
			INVALID
		}

		public const int WIDTH_MAX = 10;
		public const int HEIGHT_MAX = 10;
		
		/* Strategic Overview map stuff */
		public const int STRAT_SQ_WIDTH = 8;
		/// <summary>
		/// Cached strength of the strongest army, refreshed by StrongestArmy(). deSelectAllArmy and
		/// DoCombats use whatever value was cached last, without refreshing it.
		/// </summary>
		private int strongest;
		private Rectangle mapRect;
		/// <summary>
		/// Rectangle is a struct, so maprect holds its own copy of the same bounds; mouseInBoard
		/// tests against maprect.
		/// </summary>
		private Rectangle maprect;
		
		/// <summary>
		/// Set to true only after every Square in the grid has been created.
		/// </summary>
		public bool constructValid = false;
		
		private Square[,] sqArr = null;
		/// <summary>
		/// Active board size, 0 until setWmax and setHmax are called; values above WIDTH_MAX or
		/// HEIGHT_MAX would index past sqArr.
		/// </summary>
		private int wmax = 0;
		private int hmax = 0;
		
		// Constructor(s)
		public Board(Rectangle mRect)
		{
			this.mapRect = mRect;
			this.maprect = new Rectangle(mapRect.X, mapRect.Y, mapRect.Width, mapRect.Height);
			
			this.sqArr = new Square[WIDTH_MAX,HEIGHT_MAX];

			if (this.sqArr == null)
			{
				MyLog.WriteLine("Board: Couldn't new Square[,]!");
				return;
			}
			
			for (int c = 0; c < WIDTH_MAX; c++)
			{
				for (int r = 0; r < HEIGHT_MAX; r++)
					this.sqArr[c,r] = new Square();
			}

			this.wmax = 0;
			this.hmax = 0;
			
			this.constructValid = true;
			return;
		}

		/// <summary>
		/// Resets every square in the full grid and sets the active size back to 0.
		/// </summary>
		public void reset()
		{
			for (int c = 0; c < WIDTH_MAX; c++)
			{
				for (int r = 0; r < HEIGHT_MAX; r++)
					this.sqArr[c,r].reset();
			}
			this.wmax = 0;
			this.hmax = 0;
			
			return;
		}
		
		/// <summary>
		/// Calls MergeArmy1T on every square with the cached strongest value, clears the move
		/// highlight for curSide, then drops the current selection.
		/// </summary>
		public void deSelectAllArmy(ImageHolder.ArmyColor curSide)
		{
			for (int c = 0; c < WIDTH_MAX; c++)
			{
				for (int r = 0; r < HEIGHT_MAX; r++)
				{
					this.sqArr[c,r].MergeArmy1T(this.strongest);
				}
			}
			this.setLightPassive(curSide);
			
			Utility.currentArmy = null;
			return;
		}
		
		/// <summary>
		/// Matches by id rather than by reference, checking army1 then the temp army of each
		/// square; army2 is not searched. Returns the first match in column-major order, or null.
		/// </summary>
		public Square FindArmy(Army a)
		{
			for (int x = 0; x < this.wmax; x++)
			{
				for (int y = 0; y < this.hmax; y++)
				{
					Square sq = this.sqArr[x,y];
					Army a1 = sq.getArmy1();
					if (a1 != null && a1.getId() == a.getId()) return sq;
					Army a2 = sq.getTempArmy();
					if (a2 != null && a2.getId() == a.getId()) return sq;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns -1 when there are no active squares (wmax or hmax 0). Also stores the result in
		/// strongest as a side effect.
		/// </summary>
		public int StrongestArmy()
		{
			int x, y;
			int maxval = -1;
			for (x = 0; x < this.wmax; x++)
			{
				for (y = 0; y < this.hmax; y++)
				{
					Square sq = this.sqArr[x, y];
					int sqval = sq.StrongestArmy();
					if (sqval > maxval) maxval = sqval;
				}
			}
			this.strongest = maxval;
			return this.strongest;
		}
		
		public void HealUnits(ImageHolder.ArmyColor ac, bool startFlag)
		{
			int r;
			for (int c = 0; c < this.wmax; c++)
			{
				for (r = 0; r < this.hmax; r++)
					this.sqArr[c,r].HealUnits(ac, startFlag);
			}
			return;
		}
		
		
		/// <summary>
		/// Draws the overview with a two-square black margin around the board: grid cell mxc shows
		/// board column mxc-2. With wmax 10, cells 0, 1, 12 and 13 are black and cell 2 draws
		/// column 0. The background fill is (wmax+4.5)*8 pixels wide, 116 for wmax 10.
		/// </summary>
		public void UpdateStratMap(Graphics g)
		{
			int mxc, myr, mc, mr;
			int stratLeft = MapScreen.STRATMAP_X;
			int stratTop = MapScreen.STRATMAP_Y;
			
			HGrid h = Utility.stratGrid;	// saves typing below

			g.FillRectangle(Brushes.Black, 
			                stratLeft, stratTop, 
			                (int)(STRAT_SQ_WIDTH * (this.wmax + 4.5)), 
			                (int)(STRAT_SQ_WIDTH * (this.hmax + 4.5)));
			Rectangle dest;
			
			for (mxc=0;mxc<this.wmax+4;mxc++)
			{
				for (myr=0;myr<this.hmax+4;myr++)
				{
					dest = h.hpixel(mxc, myr);
					
					mc = mxc-2;
					mr = myr-2;
					if ((mc < 0) || (mc >= this.wmax)
					    || (mr < 0) || (mr >= this.hmax)) // scroll area out of range
					{
						g.FillRectangle(Brushes.Black, dest);
					}
					else
					{
						this.sqArr[mc,mr].DrawStratMap(g, dest);
					}
				}
			}

			// Six columns are outlined, plus one more when the main view is wider than six
			// squares, so a partly visible column is still inside the box; the height uses 5 rows
			// on the same rule.
			int WIDTH_OFFSET = 6;
			
			if (MapScreen.MAPV_WIDTH - WIDTH_OFFSET * Square.SQUARE_WIDTH > 0)
			{
				WIDTH_OFFSET++;
			}
			
			int HEIGHT_OFFSET = 5;
			if (MapScreen.MAPV_HEIGHT - HEIGHT_OFFSET * Square.SQUARE_HEIGHT > 0)
			{
				HEIGHT_OFFSET++;
			}
			
			// autoscroller... last param is hgt
			DrawStratBound(g, Utility.dispc, Utility.dispr, WIDTH_OFFSET, HEIGHT_OFFSET);
			return;			
		}
		
		/// <summary>
		/// Draws the left and right edges of the viewport box on the strategic grid, with short
		/// horizontal ticks on the first and last rows. Odd columns are drawn half a box higher,
		/// which follows the stagger of hex columns.
		/// </summary>
		public void DrawStratBound(Graphics g, int col, int row, int wid, int hgt)
		{
			HGrid h = Utility.stratGrid;	// saves typing below
			int c;
			int r;
			
			Rectangle dest;

			int pixOffset;
			int boxSideLen = STRAT_SQ_WIDTH;

			Pen redPen = new Pen(Brushes.Green);
			redPen.Width = 2.00F;
			
			c = col;
			if ((c % 2) == 1)
				pixOffset = boxSideLen / 2;
			else
				pixOffset = 0;

			for (r = row; r < row + hgt; r++)
			{
				dest = h.hpixel(c, r);
				dest.Y-=pixOffset;
				
				if (r == row)
				{
					g.DrawLine(redPen, dest.X + 1, dest.Y + 1, dest.X + boxSideLen, dest.Y);
				}
				else if (r == row + hgt - 1)
				{
					g.DrawLine(redPen, dest.X + 1, dest.Y + boxSideLen, dest.X + boxSideLen, dest.Y + boxSideLen);
				}
				
				g.DrawLine(redPen, dest.X + 1, dest.Y, dest.X + 1, dest.Y + boxSideLen);
			}

			// The right edge sits at col+wid. For col 0 and wid 7 that is column 7, which is odd,
			// so it is lifted by 8/2 = 4 pixels.
			c = col + wid;
			if ((c % 2) == 1)
				pixOffset = boxSideLen / 2;
			else
				pixOffset = 0;

			for (r = row; r < row + hgt; r++)
			{
				dest = h.hpixel(c, r);
				dest.Y-=pixOffset;
				
				if (r == row)
				{
					g.DrawLine(redPen, dest.X, dest.Y + 1, dest.X + boxSideLen, dest.Y);
				}
				else if (r == row + hgt - 1)
				{
					g.DrawLine(redPen, dest.X, dest.Y + boxSideLen, dest.X + boxSideLen, dest.Y + boxSideLen);
				}
				
				g.DrawLine(redPen, dest.X + boxSideLen, dest.Y, dest.X + boxSideLen, dest.Y + boxSideLen);
			}
			
			// The Pen wraps a GDI+ resource, so it is disposed here rather than left for the
			// finalizer.
			redPen.Dispose();
			return;
		}
		
		/// <summary>
		/// strongest is refreshed first so that the bitmaps redrawn by MarkUnMoved scale to the
		/// current maximum. Only army1 on each square is reset.
		/// </summary>
		public void MarkArmiesUnmoved()
		{
			this.strongest = this.StrongestArmy();
			
			for (int c = 0; c < this.wmax; c++)
			{
				for (int r = 0; r < this.hmax; r++)
				{
					Square sq = this.sqArr[c,r];
					Army a = sq.getArmy1();
					if (a != null)
					{
						a.MarkUnMoved(this.strongest);
						a.MarkFought(false);
					}
				}
			}
			return;
		}
		
		/// <summary>
		/// Income is a base of 50 plus GetIncome of every active square the player owns; two owned
		/// squares worth 20 and 30 give 100. Every square's start-turn owner and build count are
		/// reset even when the player is not found, in which case no money changes hands and the
		/// log still reports 50.
		/// </summary>
		public void StartTurnActions(ImageHolder.ArmyColor ac)
		{
			int c, r;
			int taxInc = 50;
			
			MyLog.WriteLine("");
			Player p = Utility.allist.get_player(ac);
			if (p == null)
				MyLog.WriteLine("StartTurnActions: Can't find empire '" + ac + "'");
			
			for (c = 0; c < this.wmax; c++)
			{
				for (r = 0; r < this.hmax; r++)
				{
					Square sq = this.sqArr[c,r];
					sq.setStartTurnOwner(this.sqArr[c,r].own);
					sq.numBuilds = 0;
					if (p != null)
						if (sq.own == p.side)
							taxInc += sq.GetIncome();
				}
			}
			
			if (p != null)
			{
				p.AdjustMoney(taxInc);
				p.SetIncome(taxInc);
			}
			
			MyLog.WriteLine("StartTurnActions: empire '" + ac + "' got " + taxInc + " income");
			return;
		}
		
		/***
		***	Function: SetPhasingArmy(ImageHolder.ArmyColor curPlayer)
		***		curPlayer: enum ArmyColor for whatever player current
		***/
		public void SetPhasingArmy(ImageHolder.ArmyColor curPlayer)
		{
			int c, r;

			Army a1 = null;
			Army a2 = null;
			Army a3 = null;
			
			Square sq;
			this.strongest = this.StrongestArmy();
			
			for (c = 0; c < this.wmax; c++)
			{
				for (r = 0; r < this.hmax; r++)
				{
					sq = this.sqArr[c,r];
					
					//a1 is the best army array for the player that owns it
					a1 = sq.getArmy1();
					a2 = sq.getArmy2();
					
					//Just in case we have an enemy army in position1		
					if (a1 != null)
					{
						//if the current player doesn't own it, put it in position 2
						if (a1.own != curPlayer)
						{
							//move position1 to position2
							if (a2 == null)
							{
								sq.setArmy2(a1);
								sq.setArmy1(null);
							}
							//if position two is invalid, need to merge back together
							else if (a2.own == curPlayer)
							{
								sq.setArmy1(a2);
								sq.setArmy2(a1);
							}
							else
							{
								MyLog.WriteLine("SetPhasingArmy: (" + c + "," + r + ") has unfriendly armies in both army1 & 2!");
								a2.mergeInto(a1, this.strongest);
								sq.setArmy1(null);
							}
						}
					}	// end if a1.owner == curPlayer

					a1 = sq.getArmy1();
					a2 = sq.getArmy2();
					
					//Just in case we have an enemy army in position2	
					if (a2 != null)
					{
						if (a2.own == curPlayer)
						{
							if (a1 == null)
							{
								sq.setArmy1(a2);
								sq.setArmy2(null);
							}
							else if (a1.own == curPlayer)
							{
								a1.mergeInto(a2, this.strongest);
								sq.setArmy2(null);
							}
							else
							{
								MyLog.WriteLine("SetPhasingArmy: (" + c + "," + r + ") somehow has enemy army in army1!");
							}
						}
					}	// end if a2.owner == curPlayer
	
					a1 = sq.getArmy1();
					a2 = sq.getArmy2();
					a3 = sq.getTempArmy();
					
					// Refreshed before the temp army is folded in, and again afterwards, so merge
					// bitmaps and the final unmoved marking use the current maximum.
					this.strongest = this.StrongestArmy();
					
					//Just in case we have a third army
					if (a3 != null)
					{
						//Get temp stuff back to the array, merging whereever it can
						if (a1 == null)
						{
							sq.setArmy1(a3);
						}
						else if (a1.own == a3.own)
						{
							a1.mergeInto(a3, this.strongest);
						}
						else if (a2 == null)
						{
							sq.setArmy2(a3);
						}
						else if (a2.own == a3.own)
						{
							a2.mergeInto(a3, this.strongest);
						}
						else
						{
							MyLog.WriteLine("SetPhasingArmy: (" + c + "," + r + ") somehow has 3rd army in armyt!");
						}
						
						//remove the army pointer in tempptr
						sq.setTempArmy(null);
						this.strongest = this.StrongestArmy();
						
					} //End temptr->unit != null
					
					if (a1 != null)
					{
						a1.MarkUnMoved(this.strongest);
						a1.MarkFought(false);
					}
					if (a2 != null)
					{
						a2.MarkUnMoved(this.strongest);
						a2.MarkFought(false);
					}

				} // End Row array

			} // End Column array
			return; 
		} // End SetPhasingArmy()
		
		/// <summary>
		/// Finds the highest-income square the player owns, keeping the first in column-major order
		/// on ties. Returns (column,row), or (-1,-1) when the player owns no square.
		/// </summary>
		public Point FindRichestSquare(ImageHolder.ArmyColor curPlayer)
		{
			int r;
			int c;
			int fmapr = -1;
			int fmapc = -1;
			int goldVal = -1;
			
			this.strongest = this.StrongestArmy();
			
			for (c=0;c<this.wmax;c++)
			{
				for (r=0;r<this.hmax;r++)
				{
					Square sq = this.sqArr[c,r];
					if (sq.own != curPlayer)
						continue;
					if (sq.GetIncome() > goldVal)
					{
						goldVal = sq.GetIncome();
						fmapr=r;
						fmapc=c;
					}
					
				}
			}
			return new Point(fmapc, fmapr);
		}
		
		/// <summary>
		/// Recomputes strongest once, then rescales the flagstands in all three army slots of every
		/// active square against it.
		/// </summary>
		public void UpdateAllArmyBitmaps()
		{
			Army a;
			int c, r;
			this.strongest = this.StrongestArmy();
			for (c = 0; c < this.wmax; c++)
			{
				for (r = 0; r < this.hmax; r++)
				{
					Square sq = this.sqArr[c,r];
					a = sq.getArmy1();
					if (a != null)
						a.setArmyBitmap(this.strongest);
					a = sq.getArmy2();
					if (a != null)
						a.setArmyBitmap(this.strongest);
					a = sq.getTempArmy();
					if (a != null)
						a.setArmyBitmap(this.strongest);
				}
			}
			return;
		}
		
		/// <summary>
		/// Calls setCanMove(false, curSide) on every active square.
		/// </summary>
		public void setLightPassive(ImageHolder.ArmyColor curSide)
		{
			for (int xmap=0; xmap<this.wmax; xmap++)
			{
				for (int ymap=0; ymap<this.hmax; ymap++)
				{
					this.sqArr[xmap,ymap].setCanMove(false, curSide);
				}
			}
			return;
		}
		
		/*
		*
		*	Given the VICTORY enumeration, test to see if one of the sides has met
		*	the criteria and return that ArmyColor
		*
		*/
		public ImageHolder.ArmyColor CheckWinner(Board.VICTORY vtype)
		{
			int c, r;
			int maxarmy = (int)ImageHolder.ArmyColor.NUM_SIDES;
			
			Square sq;
			int invalidCnt = 0;

			int[] hsq;
			hsq = new int[maxarmy];
			
			for (c = 0; c < maxarmy; c++) hsq[c] = 0;
			
			switch (vtype)
			{
			case VICTORY.PERC_75:
				for (c = 0; c < this.wmax; c++)
				{
					for (r = 0; r < this.hmax; r++)
					{
						sq = this.sqArr[c,r];

						// The owner's enum value is used directly as an index into hsq, so it must
						// be below NUM_SIDES.
						if (sq.own != ImageHolder.ArmyColor.INVALID)
							hsq[(int)(sq.own)]++;
					}
				}
				
				int totCnt = 0;
				for (c = 0; c < maxarmy; c++)
					totCnt += hsq[c];

				MyLog.WriteLine("CheckWinner: totCnt=" + totCnt + ", invalidCnt=" + invalidCnt + ", hex[0]=" + hsq[0] + ", hex[1]=" + hsq[1]);
				
				for (c = 0; c < maxarmy; c++)
				{
					Player p = Utility.allist.get_player((ImageHolder.ArmyColor)c);
					if (p == null) continue;
					if (p.owner == '0') continue;
					if (totCnt > 0 && (hsq[c] * 100 / totCnt) >= 75)
						return (ImageHolder.ArmyColor)c;
				}
				break;
			case VICTORY.ALL_CITIES:
				MyLog.WriteLine("CheckWinner: ALL_CITIES not implemented yet");
				break;
			default:
				MyLog.WriteLine("CheckWinner: Unknown victory type");
				break;
			}
			MyLog.WriteLine("CheckWinner: returning no victor");
			return ImageHolder.ArmyColor.INVALID;
		}
		
		public void ChangeOwnerships()
		{
			for (int c = 0; c < this.wmax; c++)
			{
				for (int r = 0; r < this.hmax; r++)
				{
					this.sqArr[c,r].ChangeOwnership();
				}
			}
			return;
		}
		
		/// <summary>
		/// Uses the strongest value cached by the last StrongestArmy call.
		/// </summary>
		public void DoCombats(AllianceList al)
		{
			for (int c = 0; c < this.wmax; c++)
			{
				for (int r = 0; r < this.hmax; r++)
				{
					this.sqArr[c,r].DoCombat(this.strongest, al);
				}
			}
			return;
		}
		
		/// <summary>
		/// Visits an 8x8 window from (dispc-2, dispr-2) to (dispc+5, dispr+5) and skips cells off
		/// the active board. updateScreenAreas runs before draw so each square's screen rectangles
		/// match the current scroll.
		/// </summary>
		public void draw(Graphics g)
		{
			for (int c = Utility.dispc - 2; c < Utility.dispc + 6; c++)
			{
				for (int r = Utility.dispr - 2; r < Utility.dispr + 6; r++)
				{
					if ((c < 0) || (c >= this.wmax) || (r < 0) || (r >= this.hmax))
					{
						continue;
					}
					this.sqArr[c,r].updateScreenAreas();
					this.sqArr[c,r].draw(g);
				} // end internal for
			} // end external for
			return;
		}
		
		public void logit(MyLog.Level lvl)
		{
			MyLog.WriteLine("board.logit: wmax=" + this.wmax + ", hmax=" + this.hmax, lvl);
			for (int c = 0; c < this.wmax; c++)
			{
				for (int r = 0; r < this.hmax; r++)
				{
					MyLog.Write("[" + c + "," + r + "]: ");
					this.sqArr[c,r].logit(lvl);
				}
			}
			return;
		}
		
		/**
		* Returns which hex the coordinate is in
		**/
		public Square.MouseArea mouseInBoard(int mx, int my, ref int over, ref int down)
		{
			HGrid h;
			if ((Utility.dispc % 2) == 0)
				h = Utility.hgrid;
			else
				h = Utility.ogrid;
			
			Point pt = h.hwhere(mx,my);
			
			if (pt.X == -999)
			{
				over=-1;
				down=-1;
				return Square.MouseArea.NONE;
			}
			
			if (!(this.maprect.Contains(mx, my))) // not in the Board rectangle
			{
				over=-1;
				down=-1;
				return Square.MouseArea.NONE;
			}
			
			// my will be big for hexes at the bottom of the map and small for hexes at the top
			
			int overx = Utility.gridXtoMap(pt.X, Utility.dispc);
			int overy = Utility.gridYtoMap(pt.Y, Utility.dispr);
			
			// Sanity Check
			if (overy < 0 || overy >= this.hmax || overx < 0 || overx >= this.wmax)
			{
				over = -1;
				down = -1;
				return Square.MouseArea.NONE;
			}
			
			over = overx;
			down = overy;
			
			return this.sqArr[over,down].mouseInSquare(mx, my);
		}
		
		/// <summary>
		/// Same lookup on the strategic grid with a zero scroll offset. Returns true with the
		/// column and row in over and down, or false with both set to -1.
		/// </summary>
		public bool mouseInStratBoard(int mx, int my, ref int over, ref int down)
		{
			HGrid h = Utility.stratGrid;
			
			Point pt = h.hwhere(mx,my);
			
			if (pt.X == -999)
			{
				over=-1;
				down=-1;
				return false;
			}
			
			// my will be big for hexes at the bottom of the map and small for hexes at the top

			int overx = Utility.gridXtoMap(pt.X, 0);
			int overy = Utility.gridYtoMap(pt.Y, 0);
			
			// Sanity Check
			if (overy < 0 || overy >= this.hmax || overx < 0 || overx >= this.wmax)
			{
				over = -1;
				down = -1;
				return false;
			}
			
			over = overx;
			down = overy;

			return true;
		}
		
		public Square getSquare(Point pt)
		{
			return this.getSquare(pt.X, pt.Y);
		}
		
		/// <summary>
		/// Returns null for any coordinate outside the active wmax by hmax area.
		/// </summary>
		public Square getSquare(int x, int y)
		{
			if (x < 0 || x >= this.wmax || y < 0 || y >= this.hmax) return null;
			
			return this.sqArr[x,y];
		}

		/// <summary>
		/// Stores a Square.copy of sq at its own column and row, then links its army: an army1ID
		/// below 1 means no army, otherwise armyIDtoObj resolves the ids against unlist.
		/// Out-of-range squares are logged and skipped.
		/// </summary>
		public void copySquare(Square sq, UnitList unlist)
		{
			if ((sq.col < 0) || (sq.col >= this.wmax) || (sq.row < 0)|| (sq.row >= this.hmax))
			{
				MyLog.WriteLine("copySquare: col=" + sq.col + ", row=" + sq.row + " is out of range and skipped.");
				return;
			}
			
			this.sqArr[sq.col,sq.row] = Square.copy(sq);
			Square newsq = this.sqArr[sq.col,sq.row];
			if (sq.army1ID < 1)
				newsq.setArmy1(null);
			else
				newsq.armyIDtoObj(unlist);
			return;
		}
		
		/// <summary>
		/// The arguments come in row, col order while getSquare takes column first, and the lookup
		/// goes through Utility.board rather than this. Returns army1 only when curSide owns the
		/// square and at least one of its divisions can still move.
		/// </summary>
		public Army GetUnmovedArmy(int row, int col, ImageHolder.ArmyColor curSide)
		{
			Square sq = Utility.board.getSquare(col, row);
			if (sq == null) return null;

			// don't even deal with moving unless you own it
			if (sq.own != curSide) return null;
			
			Army a = sq.getArmy1();
			if (a == null || a.getDivList().GetMovableDivCount() < 1) return null;
			
			return a;
		}
		
		/**
		* Returns the map coordinates of a hex given 
		* the coordinates of another hex and the direction
		**/
		public Point getHexinDir(int x, int y, Utility.HexDir dir)
		{
			// Utility.getDirection signals an invalid direction with X -99; both that case and an
			// off-board result give (-1,-1).
			Point mypt = Utility.getDirection(x,y,dir); //Returns the border coordinates (borderpt) of the map along with the direction
			if (mypt.X == -99) return new Point(-1,-1); //A bad direction (a direction off the map) was executed
			
			if (!this.CoordIsOnBoard(mypt.X,mypt.Y)) return new Point(-1,-1);
			
			return new Point(mypt.X, mypt.Y);
		}
		
		public bool CoordIsOnBoard(int x, int y)
		{
			if ((x < 0) || (x >= this.wmax) || (y < 0) || (y >= this.hmax)) return false;
			return true;
		}
		
		public int getWmax()
		{
			return this.wmax;
		}
		public void setWmax(int val)
		{
			this.wmax = val;
			return;
		}
		
		public int getStrongest()
		{
			return this.strongest;
		}
		
		public int getHmax()
		{
			return this.hmax;
		}
		public void setHmax(int val)
		{
			this.hmax = val;
			return;
		}

	}
}
