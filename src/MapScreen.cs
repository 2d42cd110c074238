using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BattleMeister {
    public class MapScreen
    {
	const int B_CONT_WIDTH = 100;
	const int B_CONT_HEIGHT = 50;
	const int B_UD_WIDTH = 107;
	const int B_UD_HEIGHT = 18;
	const int B_LR_WIDTH = 18;
	const int B_LR_HEIGHT = 107;
	public const int MAPV_X = 28;
	public const int MAPV_Y = 28;
	public const int MAPV_WIDTH = 900;
	public const int MAPV_HEIGHT = 760;

	public const int HELP_X = 961;

	public const int STRATMAP_X = 961;
	public const int STRATMAP_Y = 100;
	public const int TURN_Y = 10;
	const int TITLE_LINE_HEIGHT = 30;
	public const int HELP_Y = 400;

	/// <summary>
	/// Centred on the map horizontally: 424 + 107 / 2 ≈ 477, and 28 + 900 / 2 = 478.
	/// </summary>
	const int B_UP_X = 424;
	const int B_UP_Y = 5;
	const int B_DN_X = 424;
	/// <summary>
	/// Just below the map: 28 + 760 + 5 = 793.
	/// </summary>
	const int B_DN_Y = (MAPV_Y + MAPV_HEIGHT + 5); 
	const int B_LF_X = 5;
	/// <summary>
	/// Centred on the map vertically: 354 + 107 / 2 ≈ 407, and 28 + 760 / 2 = 408.
	/// </summary>
	const int B_LF_Y = 354;
	/// <summary>
	/// 933, five pixels right of the map's edge at 28 + 900 = 928.
	/// </summary>
	const int B_RT_X = (HELP_X - 28);
	const int B_RT_Y = 354;

#region Class_Fields  ----------------------------------
	MyButton continueButton;
	MyButton upButton;
	MyButton downButton;
	MyButton leftButton;
	MyButton rightButton;

	Rectangle clientArea;
	Rectangle mapArea;

	StringFormat hdFormat;

	Rectangle headerArea2;
	Rectangle headerArea3;

	Bitmap screen;
	Bitmap bigscreen;

	ImageHolder.ArmyColor curSide;
	Player curPlayer;

	public ImageHolder.ArmyColor winSide;
	List<Bitmap> smlPicList;

	public enum CompTurnArea { THINK, BUILDING, MOVING, ATTACKING, INVALID };
	CompTurnArea cta;

	public int turn;
	String turnString;
	Font hA2Font;
	Brush hA2ForeColor;
	Brush hA2BackColor;
#endregion

	public enum ClickArea { BOARD, STRAT, LMAPB, UMAPB, DMAPB, RMAPB, CONTB, INVALID };
	public enum ClickType { LEFT, RIGHT, CTRL, ALT, INVALID };

	int boardX;
	int boardY;
	int mouseX;
	int mouseY;
	Square.MouseArea boardMa;

#region Comp_Turn_Actions
/////////// ============== Functions for Computer Actions ================//////////////////

    // computer plays its turn:
    //	build an infantry at the richest square, if it can afford it,
    //	scatter armies to adjacent unowned squares,
    //	move the remaining armies toward the closest enemy.
    public void ComputerTurn(Graphics g) 
    {
	// Shows the THINKING panel for half a second before the computer acts.
	cta = CompTurnArea.THINK;
	UpdateScreen();
        DrawScreen(g);
	System.Threading.Thread.Sleep(500);

	//get richest square to build
	Point richPt = Utility.board.FindRichestSquare(curSide);

	//Make Build Actions and movements
	CompBuild(richPt, g);

	// Scatter runs first, so CompMoveStragglers only sees armies that still have unmoved
	// divisions.
	CompCaptureUnowned(g);

	//move armies that didn't move to where they might be captured.
	CompMoveStragglers(g);
       
	EndTurn_Check();
    }

    //go through all the armies, and move them towards where they will do the most good.
    public void CompCaptureUnowned(Graphics g) 
    {
	int col, row;
	//for each Square w/an army
	for(col = 0; col < Utility.board.getWmax(); col++)
	    for(row = 0; row < Utility.board.getHmax(); row++)
	    {
		// GetUnmovedArmy takes row before col, unlike getSquare, which takes col before row.
		Army currArmy = Utility.board.GetUnmovedArmy(row, col, curSide);
		if(currArmy == null) continue;	//no army to move

		//scatter your army to unowned squares.
		CompScatter(col, row, g);
	    }
    }
    
    //move any army not on an unowned square that is adjacent to an unowned square.
    public void CompScatter(int col, int row, Graphics g) 
    {
	Utility.HexDir dir;
	Square nsq;

	Square sq = Utility.board.getSquare(col,row);
	if(sq == null)
	{
	    MyLog.WriteLine("CompScatter: No square at " + col + "," + row);
	    return;
	}

	Point fromPt = new Point(col, row);

	for(dir = Utility.HexDir.N; dir <= Utility.HexDir.LASTDIR; dir++)
	{
	    // Re-read every pass, because CompMove clears army1 from this square once its last
	    // division has left.
	    Army myArmy = sq.getArmy1();
	    if(myArmy == null) 	    //no my more army to move
		return;
	    if(myArmy.areAllDivisionsMoved()) 	//all my armies are moved
		return;
	    
	    Point toPt = Utility.getDirection(col,row,dir);	//get direction to move
	    nsq = Utility.board.getSquare(toPt.X, toPt.Y);
	    if(nsq == null)  	// no square in that direction
		continue;
	    if(nsq.own == curSide || nsq.own == ImageHolder.ArmyColor.INVALID)  // I own it or it is invalid
		continue;
	    if(nsq.getArmy1() != null || nsq.getArmy2() != null)  // there's an army present
		continue;

	    DivList dl = myArmy.BuildMovableDivList(false);
	    if(dl == null)
	    {
		MyLog.WriteLine("CompScatter: Created empty DivList to move, returning");
	    	return;
	    }
	
	    CompMove(fromPt, toPt, dl, g);	// move my army to the unowned square
	}
    }

    // go through all the armies, and move them towards where they will do the most good.
    public void CompMoveStragglers(Graphics g) 
    {
	int col, row;
	//for each Square w/an army
	for(col = 0; col < Utility.board.getWmax(); col++)
	    for(row = 0; row < Utility.board.getHmax(); row++)
	    {
		Army currArmy = Utility.board.GetUnmovedArmy(row, col, curSide);
		if(currArmy == null) continue;	//no army to move
	    
		//move army towards a closer enemy's square
		CompMoveUp(col, row, g);
	    }
    }

    // move a non-moved army toward closest square of strictly inferior strength
    public void CompMoveUp(int col, int row, Graphics g) 
    {
	Utility.HexDir dir;
    
	Square esq;	//enemy/unowned square

	Square sq = Utility.board.getSquare(col,row);
	if(sq == null)
	{
	    MyLog.WriteLine("CompMoveUp: No square at " + col + "," + row);
	    return;
	}
	Point fromPt = new Point(col, row);

	Army myArmy = sq.getArmy1();

	// find closest enemy rings
	Point toPt = Utility.GetRingList(col).GetClosestEnemy(sq.own, fromPt);

	// An X of -1 means GetClosestEnemy found no target.
	if(toPt.X == -1) 
	{
	    MyLog.WriteLine("CompMoveUp: No destination found for " + col + "," + row);
	    return;
	}

	// get movable units.
	DivList mdl = myArmy.BuildMovableDivList(true);
	if(mdl == null)
	{
	    MyLog.WriteLine("CompMoveUp: Created empty DivList to move, returning");
	    return;
	}

        dir = Utility.GetGeneralDirection(fromPt, toPt);

	if(dir == Utility.HexDir.INVALID || dir == Utility.HexDir.SAME)
	{
	    MyLog.WriteLine("CompMoveUp: GetGeneralDirection returned invalid answer, returning");
	    return;
	}

	// Moves only one hex toward the target, not the whole way.
	toPt = Utility.getDirection(fromPt.X, fromPt.Y, dir);
	esq  = Utility.board.getSquare(toPt);
	// The step is abandoned when the next hex is not ours and already holds a second army.
	if((esq.own != curSide) && (esq.getArmy2() != null))  // there's an army present
	    return;

	CompMove(fromPt, toPt, mdl, g);	// move my army to the unowned square
    }

    public void CompTurnHelp(Graphics g)
    {
	int w = clientArea.Width - HELP_X
	, h = HELP_Y;

	Rectangle helpArea = new Rectangle(HELP_X, h, w, 20);
	
	g.DrawString("*** Computer Turn ***", ImageHolder.arial14
	    , Brushes.Blue, helpArea, hdFormat);
	h += 20;

	String s;
	if(cta == CompTurnArea.THINK)  s = "THINKING";
	else if(cta == CompTurnArea.BUILDING)  s = "BUILDING";
	else if(cta == CompTurnArea.MOVING)    s = "MOVING";
	else s = "UNKNOWN";

	helpArea = new Rectangle(HELP_X, h, w, 20);
	g.DrawString(s, ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
    }
	// build infantry at fromPt, take its cost away from player,
	//  flash square at fromPt, merge new div into army, update bitmap.
    public void CompBuild(Point fromPt, Graphics g) 
    {
	MyLog.WriteLine("CompBuild: start, fromPt=" + fromPt + ", curSide=" + curSide);

	Square sq = Utility.board.getSquare(fromPt.X, fromPt.Y);
	Army am = sq.getArmy1();

	// 16 divisions is the army limit used throughout this file.
	if((am != null) && (am.getDivList().Length >= 16))
	{
	    MyLog.WriteLine("CompBuild: Square [" + fromPt.X + "," + fromPt.Y + "] is full, returning");
	    return;
	}

	int infCost = Div.GetUnitCost(Div.Type.INF);
	MyLog.WriteLine("CompBuild:2: INF cost=" + infCost + ", curPlayer.money=" + curPlayer.money );

	if(curPlayer.money < infCost)
	{
	    MyLog.WriteLine("CompBuild: Don't have money to build an infantry, returning");
	    return;
	}

	cta = CompTurnArea.BUILDING;
	CenterMap(fromPt.X, fromPt.Y); //make sure we can see the building.
	List<Point> listPt = new List<Point>();
	listPt.Add(fromPt);
MyLog.WriteLine("CompBuild:3: Flashing square, listPt.Count=" + listPt.Count);
	FlashSquare(listPt, g);

	Div dv = new Div(curSide, Div.Type.INF, true, fromPt);
MyLog.WriteLine("CompBuild:4: a1=" + am + ", dv built:");
dv.logit(MyLog.Level.TERSE);
	// The cost is deducted after the flash, just before the new division joins the army.
	curPlayer.money -= infCost; //take out money
MyLog.WriteLine("CompBuild:5: money after build: " + curPlayer.money);

	if(am == null)
	{
	    DivList dl = new DivList();
	    dl.AddDiv(dv);
	    am = new Army(curSide, Utility.GetNextId(), sq, dl, Utility.board.StrongestArmy());
	    sq.setArmy1(am);
	}
	else 
	{
	    DivList dl = am.getDivList();	//already checked for null earlier on
	    dl.AddDiv(dv);
	}

	MyLog.WriteLine("CompBuild:6: army's new divList:", MyLog.Level.MODERATE);
	sq.getArmy1().getDivList().Logit(MyLog.Level.MODERATE);
	am.setArmyBitmap(Utility.board.StrongestArmy());

	UpdateScreen();
	DrawScreen(g);
	System.Threading.Thread.Sleep(100);

    }

	// Implement interpretting and checking move
	// validate the move by checking that a1 has room for NumToMove, 
	//    a2 has room for everything in a1, 
	//    and toPt is valid and on the map.
	// copy a1Units one at a time to a2 (up until numToMove gets full or no more units)
	// remove from a1, decrement numToMove
	// exit if numToMove = 0 or a1 has no more Units
	// if a1 has no more units, remove it.
	// save a2 to sqlist[toPt]
	// flash fromPt and toPt
    public void CompMove(Point fromPt, Point toPt, DivList mdl, Graphics g) {

	List<Point> listPt = new List<Point>();
	Square fsq, tsq;

	MyLog.WriteLine("CompMove: start, fromPt=" + fromPt + ", toPt=" + toPt);
	fsq = Utility.board.getSquare(fromPt.X,fromPt.Y);
	Army fa = fsq.getArmy1();

	if(fa == null)
	{
	    MyLog.WriteLine("CompMove: Square [" + fromPt.X + "," + fromPt.Y + "] is empty, returning");
	    return;
	}
	
	// Make sure we have something to work with
	if(mdl == null) mdl = new DivList();
	// A null or empty move list falls back to every movable division of the source army.
	if(mdl.Length < 1)	mdl = fa.getDivList().BuildMovableList();
	if(mdl.Length < 1)
	{
	    MyLog.WriteLine("CompMove: empty list of units to move!");
	    return;
	}
	MyLog.WriteLine("CompMove:1.6: Units to move:", MyLog.Level.MODERATE); 
	mdl.Logit(MyLog.Level.MODERATE);

	tsq = Utility.board.getSquare(toPt.X,toPt.Y);
	Army ta = tsq.getArmy1();
	if(ta != null)
	{
	    if(ta.getDivList().Length >= 16)
	    {
		MyLog.WriteLine("CompMove: Square [" + toPt.X + "," + toPt.Y + "] is full, returning");
		return;
	    }

	    // remove units from the list that don't fit.
	    while( (mdl.Length > 0) && (ta.getDivList().Length + mdl.Length > 16) )
	    {
		if(!mdl.RemoveIdx(mdl.Length -1))	// remove last Unit in list
		    break;
	    }
	    if(mdl.Length < 1)
	    {
		MyLog.WriteLine("CompMove: No units left to move!");
		return;
	    }
	}
	cta = CompTurnArea.MOVING;
	CenterMap(fromPt.X, fromPt.Y); //make sure we can see the move.
	listPt.Add(fromPt);
	listPt.Add(toPt);
	FlashSquare(listPt, g);

	if(ta == null)
	{
	    DivList dl = new DivList();
	    ta = new Army(curSide, Utility.GetNextId(), tsq, dl, Utility.board.StrongestArmy());
	    tsq.setArmy1(ta);
	}

	DivList dlf = fa.getDivList();
	DivList dlt = ta.getDivList();	//already checked for null earlier on
	int i;
	for(i = 0; i < dlf.Length; i++)
	{
	    Div udiv = dlf.GetItem(i);
	    // Divisions are matched by id, so mdl only needs to name which divisions move. It does not
	    // have to hold the same objects.
	    if(mdl.Find(udiv.id) == null)  continue; // skip div if I should not move it
	    udiv.toXY = toPt;
	    udiv.isMoved = true;
	    dlt.AddDiv(udiv);	//add div to toArmy
	    dlf.RemoveIdx(i);	//remove div from fromArmy
	    // RemoveIdx shifts the remaining divs down one place, so the index must step back or the
	    // div that slides into slot i would be skipped.
	    i--; //ArrayList just shifted down one!
	}

	MyLog.WriteLine("CompMove:3: After move (before removal), From army:", MyLog.Level.MODERATE); 
	fa.logit(MyLog.Level.MODERATE);
	MyLog.WriteLine("CompMove:3.5: After move (before removal), to army:", MyLog.Level.MODERATE); 
	ta.logit(MyLog.Level.MODERATE);

	int strongestArmy = Utility.board.StrongestArmy();
	ta.setArmyBitmap(strongestArmy);			// Make sure bitmap is correct
	// A source army left with no divisions is taken off its square. Otherwise its bitmap is
	// refreshed.
	if(dlf.Length < 1)				// no more army in fa
	{
	    MyLog.WriteLine("CompMove:4: fromSq army removed");
	    fsq.setArmy1(null);
	}
	else	fa.setArmyBitmap(strongestArmy);			// Make sure bitmap is correct

	UpdateScreen();
	DrawScreen(g);
	System.Threading.Thread.Sleep(100);
    }


    // flash the square 5 times
    // for square in listPt: get square terrain bitmap, half-shade for 100ms,
    // refresh (for square in listPt: normal square)
    // for square in listPt: put back the original terrain bitmap
    public void FlashSquare(List<Point> listPt, Graphics g) 
    {
	int i, j;

	List<Square> sqlist = new List<Square>();
	List<ImageHolder.TerrainLight> hexLightSave = new List<ImageHolder.TerrainLight>();

	for(i = 0; i < listPt.Count; i++)
	{
	    Square currSq = Utility.board.getSquare(listPt[i].X,listPt[i].Y);
	    sqlist.Add(currSq);
	    // Each square's lighting for curSide is saved here and restored after the flash.
	    hexLightSave.Add(currSq.getHexLight(curSide));
	}

	ImageHolder._shoot.Play();

	// Five cycles of 100 ms at LIGHT_50 and 100 ms at LIGHT_100 make about one second of flashing,
	// plus redraw time.
	for(j = 0; j < 5; j++) //five times
	{
	    //get square, set to darkest square
	    for(i = 0; i < listPt.Count; i++)
	    {
		Square sq = sqlist[i];
		Square.Terrain tt = sq.GetTerrainType();
                Bitmap bmp = ImageHolder.getTerrainBitmap(tt, ImageHolder.TerrainLight.LIGHT_50);
                sq.setTerrainBitmap(bmp);
	    }
	    UpdateScreen();
	    DrawScreen(g);
	    System.Threading.Thread.Sleep(100);

	    //get square, set to full-light square
	    for(i = 0; i < listPt.Count; i++)
	    {
		Square sq = sqlist[i];
		Square.Terrain tt = sq.GetTerrainType();
                Bitmap bmp = ImageHolder.getTerrainBitmap(tt, ImageHolder.TerrainLight.LIGHT_100);
                sq.setTerrainBitmap(bmp);
	    }

	    UpdateScreen();
	    DrawScreen(g);
	    System.Threading.Thread.Sleep(100);
	}

	//for square in list: put back the original squares
	for(i = 0; i < listPt.Count; i++)
	{
	    Square sq = sqlist[i];
	    Square.Terrain tt = sq.GetTerrainType();
	    Bitmap bmp = ImageHolder.getTerrainBitmap(tt, hexLightSave[i]);
            sq.setTerrainBitmap(bmp);
	}
    }

#endregion
#region MapScreen_Functions
    public MapScreen(Rectangle cArea) 
    {
	clientArea = cArea;

	headerArea2 = new Rectangle(HELP_X, TURN_Y, clientArea.Width - HELP_X, TITLE_LINE_HEIGHT);
	hA2Font = ImageHolder.arial18b;
	headerArea3 = new Rectangle(HELP_X, 370, clientArea.Width - HELP_X, TITLE_LINE_HEIGHT);

	mapArea = new Rectangle(MAPV_X, MAPV_Y, MAPV_WIDTH, MAPV_HEIGHT);

	// -3 marks no square chosen yet. mouseInBoard reports a miss as -1, so the first chkHelpArea
	// call always counts as a change.
	boardX = -3;
	boardY = -3;
	boardMa = Square.MouseArea.NONE;
	mouseX = -1;
	mouseY = -1;

	smlPicList = null;

	hdFormat = new StringFormat();
	hdFormat.Alignment = StringAlignment.Center;
	hdFormat.LineAlignment = StringAlignment.Center;

	screen = new Bitmap(clientArea.Width, clientArea.Height);
	// Twice the client size, so the board can be drawn beyond the viewport before it is cropped.
	bigscreen = new Bitmap(clientArea.Width * 2, clientArea.Height * 2);

	CreateButtons();
    }

    void CreateButtons() {
	// define 4 edge buttons plus Continue button
	continueButton = new MyButton(new Rectangle(clientArea.Width-B_CONT_WIDTH-10, clientArea.Height-B_CONT_HEIGHT-10
                                                    , B_CONT_WIDTH, B_CONT_HEIGHT), ImageHolder.arial14, "Continue"
	    , Brushes.Red, Brushes.Black, Brushes.White);
	upButton = new MyButton(new Rectangle(B_UP_X, B_UP_Y, B_UD_WIDTH, B_UD_HEIGHT), ImageHolder.arial14, "^"
	    , Brushes.Red, Brushes.Black, Brushes.White);
	downButton = new MyButton(new Rectangle(B_DN_X, B_DN_Y, B_UD_WIDTH, B_UD_HEIGHT), ImageHolder.arial14, "v"
	    , Brushes.Red, Brushes.Black, Brushes.White);
	leftButton = new MyButton(new Rectangle(B_LF_X, B_LF_Y, B_LR_WIDTH, B_LR_HEIGHT), ImageHolder.arial14, "<"
	    , Brushes.Red, Brushes.Black, Brushes.White);
	rightButton = new MyButton(new Rectangle(B_RT_X, B_RT_Y, B_LR_WIDTH, B_LR_HEIGHT), ImageHolder.arial14, ">"
	    , Brushes.Red, Brushes.Black, Brushes.White);
    }

	//handle mouse movement
    public void MouseMove(object sender, MouseEventArgs e, Graphics g)
    {
	bool updScreen = false;

	mouseX = e.X;
	mouseY = e.Y;

	// if mouse over a button, show changed button
	if( 	continueButton.MouseOver(e.X, e.Y)
	    ||  	upButton.MouseOver(e.X, e.Y) 
	    ||  	downButton.MouseOver(e.X, e.Y) 
	    ||  	leftButton.MouseOver(e.X, e.Y)
	    ||  	rightButton.MouseOver(e.X, e.Y) )
	{
		updScreen = true;
	}

	// if mouse in help area, update help area
	if(chkHelpArea(e.X, e.Y)) 
		updScreen = true;

	updScreen = true;	//we need to update the screen anyway for mouse movement
	if(updScreen)
	{
		UpdateScreen();
		DrawScreen(g);
	}
    }

	// are the ctrl, alt buttons down?
    public ClickType GetClickType(MouseEventArgs e)
    {
	// Alt wins over Ctrl, and either one overrides the mouse button. OperMapClick acts only on
	// LEFT and RIGHT, so modifier clicks on the board do nothing.
	Boolean isAlt = ((Control.ModifierKeys & Keys.Alt) == Keys.Alt);
	Boolean isCtrl = ((Control.ModifierKeys & Keys.Control) == Keys.Control);

	if(isAlt)  return ClickType.ALT;
	if(isCtrl)  return ClickType.CTRL;

	switch(e.Button)
	{
	    case MouseButtons.Left:
		return ClickType.LEFT;
	    case MouseButtons.Right:  
		return ClickType.RIGHT;
	    default:
		break;
	}

	return ClickType.INVALID;
    }

    // Find what area the user clicked on.
    public MapScreen.ClickArea GetClickArea(MouseEventArgs e) 
    {
	// Buttons are tested before the maps, so a button lying over map pixels takes the click.
	if(upButton.isInButton(e.X, e.Y))		return ClickArea.UMAPB;
	if(downButton.isInButton(e.X, e.Y))	return ClickArea.DMAPB;
	if(leftButton.isInButton(e.X, e.Y))	return ClickArea.LMAPB;
	if(rightButton.isInButton(e.X, e.Y))	return ClickArea.RMAPB;
	if(continueButton.isInButton(e.X, e.Y))	return ClickArea.CONTB;

	int col = -1;
	int row = -1;
	if(Utility.board.mouseInStratBoard(e.X, e.Y, ref col, ref row)) 	return ClickArea.STRAT;

	Square.MouseArea ma = Utility.board.mouseInBoard(e.X, e.Y, ref col, ref row);
	if(ma != Square.MouseArea.NONE)			return ClickArea.BOARD;

	return ClickArea.INVALID;
    }

	// Handle clicks.  Identify which area, and what the click was, then
	// run the appropriate fuction.
	// return 0: OK, 1: End Turn!, -1: build requested, -2: computer's turn.
    public int MouseClick(object sender, MouseEventArgs e, Graphics g) 
    {
	mouseX = e.X;
	mouseY = e.Y;

	MapScreen.ClickArea clickArea = GetClickArea(e);
	MapScreen.ClickType clickType = GetClickType(e);

	switch(clickArea)
	{
	    case MapScreen.ClickArea.LMAPB:
	    case MapScreen.ClickArea.UMAPB:
	    case MapScreen.ClickArea.DMAPB:
	    case MapScreen.ClickArea.RMAPB:
			return EdgeButton(clickArea, g);
	    case MapScreen.ClickArea.CONTB:
		if(EndTurn_Check()) return 1;
		// EndTurn_Check has already moved on to the next player, so this tests whether the new
		// player is not human ('h'). -2 asks the caller to run the computer's turn.
		if(curPlayer.owner != 'h') return -2;
		return 0;
	    case MapScreen.ClickArea.STRAT:
		StratMapClick();
		UpdateScreen();
		DrawScreen(g);
		return 0;
	    case MapScreen.ClickArea.BOARD:
		return OperMapClick(clickType, g);
	    default:
		MyLog.WriteLine("MouseClick: Unknown click area, ignoring");
		return 0;
	}
    }

    // Find the boardX, boardY, and MouseArea, then perform the right action
    public int OperMapClick(MapScreen.ClickType clickType, Graphics g) 
    {
	int bdX = -1,
	bdY = -2;
	
	Square.MouseArea ma = Utility.board.mouseInBoard(mouseX, mouseY, ref bdX, ref bdY);
	boardX = bdX;
	boardY = bdY;
	boardMa = ma;

	// only go through with action if in a valid area.
	if(boardMa == Square.MouseArea.NONE) return 0;
	Square sq = Utility.board.getSquare(boardX, boardY);
	if(sq == null) return 0;

	switch(clickType)
	{
	    case MapScreen.ClickType.LEFT:  return SquareLeftClick(sq, boardMa, g);
	    case MapScreen.ClickType.RIGHT: return SquareRightClick(sq);
	    default: break;
	}

	MyLog.WriteLine("MouseClick: unsupported click type, ignoring");
	return 0;
    }

    // strat map.  Center map on square clicked.
    public void StratMapClick() 
    {
	int bdX = -1,
	bdY = -1;
	if(Utility.board.mouseInStratBoard(mouseX, mouseY, ref bdX, ref bdY))
	{
		boardX = bdX;
		boardY = bdY;
		boardMa = Square.MouseArea.SQUARE;
		CenterMap(boardX, boardY);
	}
    }

    // center the map on the given square
    public void CenterMap(int bdX, int bdY) 
    {
 	int wMax = Utility.board.getWmax(),
	    hMax = Utility.board.getHmax();

	// Keeps dispc within [1, wMax - 4] and dispr within [1, hMax - 4]. The upper clamp is applied
	// last, so it wins on very small boards. For example, with wMax = 20, bdX = 0 gives dispc = 1
	// and bdX = 30 gives 16.
	Utility.dispc = bdX - 1;
	if(Utility.dispc < 1)  Utility.dispc = 1;
	if(Utility.dispc > (wMax - 4))  Utility.dispc = (wMax - 4);

	Utility.dispr = bdY - 1;
	if(Utility.dispr < 1)  Utility.dispr = 1;
	if(Utility.dispr > (hMax - 4))  Utility.dispr = (hMax - 4);
   }

	// if edge button pushed maybe move board
    public int EdgeButton(ClickArea clickArea, Graphics g)
    {
	Boolean redrawMap = false;

	switch(clickArea)
	{
	    case MapScreen.ClickArea.UMAPB:
		if(Utility.dispr > 0)
		{
		    Utility.dispr--;
		    redrawMap = true;
		}
		break;
	    case MapScreen.ClickArea.DMAPB:
		// The edge buttons allow scrolling from 0 up to size - 2, a wider range than CenterMap's
		// clamp.
		if(Utility.dispr < (Utility.board.getHmax() - 2))
		{
		    Utility.dispr++;
		    redrawMap = true;
		}
		break;
	    case MapScreen.ClickArea.LMAPB:
		if(Utility.dispc > 0)
		{
		    Utility.dispc--;
		    redrawMap = true;
		}
		break;
	    case MapScreen.ClickArea.RMAPB:
		if(Utility.dispc < (Utility.board.getWmax() - 2))
		{
		    Utility.dispc++;
		    redrawMap = true;
		}
		break;
	    default:
		MyLog.WriteLine("EdgeButton: Unknown clickArea " + clickArea); 
		break;
	}

	if(redrawMap)
	{
	    UpdateScreen();
	    DrawScreen(g);
	}
	return 0;
    }

    // Handle left-click of mouse on a square.
    // if on square, check whether a unit can be built there
    // if on army1, center on square and open split dialog
    public int SquareLeftClick(Square sq, Square.MouseArea boardMa, Graphics g) 
    {
	if(boardMa == Square.MouseArea.SQUARE)
	{
	    Boolean noRoom = false;
	    // Only squares owned at the start of this turn can build, so a square captured during the
	    // turn cannot build yet.
	    if(sq.getStartTurnOwner() != curSide)
	    {
		MessageBox.Show("Must own square at start of turn to build on it.", "BattleMeister", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		return 0;
	    }

	    // A square that has already had a build this turn, or whose army1 is full, refuses another
	    // build.
	    if((sq.numBuilds > 0) || (sq.Army1Full()))  noRoom = true;
	    if(noRoom)
	    {
		MessageBox.Show("No room to build a unit.", "BattleMeister", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		return 0;
	    }
	    else return -1;
	}
	else if(boardMa == Square.MouseArea.ARMY1 || boardMa == Square.MouseArea.ARMY3)
	{
	    CenterMap(boardX, boardY);
	    UpdateScreen();
	    DrawScreen(g);
	    ToggleArmy(sq, g);
	    return 0;
	}
	return 0;
    }

    // Move army to here.
    public int SquareRightClick(Square sq) 
    {

	if( (Utility.currentArmy != null) && (sq.getCanMove()))
	{
	    MoveArmy(Utility.currentArmy, sq.col, sq.row);
	    return 0;
	}

	return 0; //don't do anything with right click.
    }

    // Get the currently selected Square in board coords.
    public void GetCurrentSquare (ref int bdX, ref int bdY)
    {
	bdX = boardX;
	bdY = boardY;
    }

    //if we've moved to a new square, update help area.
    public Boolean chkHelpArea(int mouseX, int mouseY) 
    {
	int bdX = -1,
	    bdY = -2;
	Square.MouseArea ma = Utility.board.mouseInBoard(mouseX, mouseY, ref bdX, ref bdY);
	// A bdX of -1 means the mouse is off the main board, so the strategic map is checked instead.
	if(bdX == -1)
	{
	    if(Utility.board.mouseInStratBoard(mouseX, mouseY, ref bdX, ref bdY))	
		ma = Square.MouseArea.SQUARE;
	    else  ma = Square.MouseArea.NONE;
	}

	// Returns true only when the hovered square or area changed, and records the new one.
	if(boardX != bdX || boardY != bdY || boardMa != ma)
	{
	    boardX = bdX;
	    boardY = bdY;
	    boardMa = ma; // if the region changed too.
	    return true;
	}

	return false;
    }

	// update the region on the right-hand side.
	// if we've moved to a new square, update help area.
    public void updHelpArea(Graphics g) 
    {
	// While a computer turn is running, the computer panel replaces whatever the mouse is hovering
	// over.
	if(cta != CompTurnArea.INVALID) CompTurnHelp(g);

	else if(boardMa == Square.MouseArea.ARMY1)
	{
	    Square sq = Utility.board.getSquare(boardX,boardY);
	    setArmyHelp(sq.getArmy1(), g);
	}
	else if(boardMa == Square.MouseArea.ARMY2)
	{
	    Square sq = Utility.board.getSquare(boardX,boardY);
	    setArmyHelp(sq.getArmy2(), g);
	}
	else if(boardMa == Square.MouseArea.ARMY3)
	{
	    Square sq = Utility.board.getSquare(boardX,boardY);
	    setArmyHelp(sq.getTempArmy(), g);
	}
	else if(boardMa == Square.MouseArea.SQUARE)
	{
	    Square sq = Utility.board.getSquare(boardX,boardY);
	    setHexHelp(sq, (int)boardMa, g);
	}
	else 
	{
	    setDefault(g);
	}
    }

    // draw the default of the new square.
    public void setDefault(Graphics g) 
    {
	int w = clientArea.Width - HELP_X
	, h = HELP_Y;
	Rectangle helpArea = new Rectangle(HELP_X, h, w, 20);
	
	g.DrawString("Move mouse over", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
	h += 20;
	helpArea = new Rectangle(HELP_X, h, w, 20);
	
	g.DrawString("hex to display", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
	h += 20;
	helpArea = new Rectangle(HELP_X, h, w, 20);
	
	g.DrawString("contents.", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
    }

    // indicate the hex's column, row, and terrain
    public void setHexHelp(Square sq, int area, Graphics g) 
    {
	int w = clientArea.Width - HELP_X
	, h = HELP_Y;

	if(sq == null)
	{
	    g.DrawString("Unknown", ImageHolder.arial14, Brushes.Blue, new Rectangle(HELP_X, h, w, 20), hdFormat);
	    return;
	}

	String hexDesc = "Hex C" + sq.col + ",R" + sq.row;
	Player ownr = Utility.allist.get_player(sq.own);
	if(sq.own == ImageHolder.ArmyColor.INVALID) hexDesc += " - Unowned";
	else if(ownr == null) hexDesc += " - UNKNOWN";
	else hexDesc += " - " + ownr.name;

	Rectangle helpArea = new Rectangle(HELP_X, h, w, 20);
	g.DrawString(hexDesc, ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
	h += TITLE_LINE_HEIGHT;

	helpArea = new Rectangle(HELP_X, h, w, 20);
	g.DrawString(sq.getTerrainString() + " ($" + sq.GetIncome() + ")", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
	h += TITLE_LINE_HEIGHT;

	bool noArmy = !((sq.getArmy1() != null) || (sq.getArmy2() != null) || (sq.getTempArmy() != null));
  	if(noArmy)
	{
	    helpArea = new Rectangle(HELP_X, h, w, 20);
	    g.DrawString("No army present", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
	}
	else
	{
	    int aStr;
	    Player pl;

	    if(sq.getArmy1() != null)
	    {
		aStr = sq.getArmy1().getStrength();
		pl = Utility.allist.get_player(sq.getArmy1().own); 
	    	helpArea = new Rectangle(HELP_X, h, w, 20);
		g.DrawString(pl.name + " army present (" + aStr + ")", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
		h += 20;
	    }

	    if(sq.getArmy2() != null)
	    {
		aStr = sq.getArmy2().getStrength();
		pl = Utility.allist.get_player(sq.getArmy2().own); 
	    	helpArea = new Rectangle(HELP_X, h, w, 20);
		g.DrawString(pl.name + " army present (" + aStr + ")", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
		h += 20;
	    }

	    if(sq.getTempArmy() != null)
	    {
		aStr = sq.getTempArmy().getStrength();
		pl = Utility.allist.get_player(sq.getTempArmy().own); 
	    	helpArea = new Rectangle(HELP_X, h, w, 20);
		g.DrawString(pl.name + " army present (" + aStr + ")", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
		h += 20;
	    }
	}
    }

    public void setArmyHelp(Army a, Graphics g) 
    {
	int w = clientArea.Width - HELP_X
	, h = HELP_Y;
	if(a == null)
	{
	    g.DrawString("Unknown", ImageHolder.arial14, Brushes.Blue, new Rectangle(HELP_X, h, w, 20), hdFormat);
	    return;
	}

	Player ownr = Utility.allist.get_player(a.own);
	String armyOwnerStr;
	if(a.own == ImageHolder.ArmyColor.INVALID || ownr == null)
	    armyOwnerStr = "UNKNOWN";
	else armyOwnerStr = ownr.name;

	Rectangle helpArea = new Rectangle(HELP_X, h, w, 20);
	g.DrawString(armyOwnerStr + " Army (ID " + a.id + ")", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
	h += TITLE_LINE_HEIGHT;

	helpArea = new Rectangle(HELP_X, h, w, 20);
	g.DrawString("Value: " + a.getStrength(), ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
	h += TITLE_LINE_HEIGHT;
	if(a.areAllDivisionsMoved()) 
	{
	    helpArea = new Rectangle(HELP_X, h, w, 20);
	    g.DrawString("(Moved)", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);
	}

	DivList dl = a.getDivList();
	if(dl != null && dl.Length > 0)
	{
	    int hStart = h + 160;
	    helpArea = new Rectangle(HELP_X, hStart, w, 20);
	    g.DrawString("Divisions:", ImageHolder.arial14, Brushes.Blue, helpArea, hdFormat);

	    // get bitmaps for divisions.  Draw them centered, 8 per row.
	    dl.loadSml(ref smlPicList);
	    int i, diff, totalWidth, startX;
	    diff = smlPicList.Count;
	    if(diff > 8) diff = 8;
	    // Centering assumes 20-pixel pictures with 5-pixel gaps, while drawing steps by bm.Width +
	    // 5. For example, 8 pictures give 25 * 8 - 5 = 195 pixels.
	    totalWidth = 25 * diff - 5;	// divider 5 pixels wide
	    startX = HELP_X + (w - totalWidth)/2;
	    int hVar = startX;

	    Bitmap bm = smlPicList[0];
	    g.FillRectangle(Brushes.Black, HELP_X, hStart + TITLE_LINE_HEIGHT, w - TURN_Y, 100);
	    hStart += 40;
	 
	    for(i = 0; i < smlPicList.Count; i++)
	    {
		Div currUnit = dl.GetItem(i);
		bm = smlPicList[i];
		g.DrawImage(bm, hVar, hStart);

		// Display health bar for size of image above
		ImageHolder.DrawHealth(g, currUnit.getChp() * 100 / currUnit.getMhp(), new Point(hVar, (hStart + bm.Height+2)),
		    bm.Width);

		hVar += (bm.Width + 5);

		// wrap around if more than 8 bitmaps in the list.
		if((i+1)%8 == 0)
		{
		    // The second row holds the pictures after the first 8. With the 16-division limit, 16
		    // divisions fill two rows of 8.
		    diff = smlPicList.Count - 8;
		    if(diff > 8) diff = 8;
		    totalWidth = 25 * diff - 5;	// divider 5 pixels wide
		    startX = HELP_X + (w - totalWidth)/2;
		    hVar = startX;

		    hStart += 50;
		}
	    }
	}
    }

    // Double buffered drawing:
    // Instead of drawing directly onto the form, I draw onto a bitmap,
    // then copy the bitmap onto the form.
    public void DrawScreen(Graphics g)
    {
	// Only blits the last frame. UpdateScreen must run first for any change to show.
	g.DrawImage(screen, 0, 0);
    }

    public void UpdateScreen()
    {
	Graphics g = Graphics.FromImage(screen);
	g.FillRectangle(Brushes.LightGray, 0, 0, clientArea.Width, clientArea.Height);

	g.FillRectangle(hA2BackColor, headerArea2);
	g.DrawString(turnString, hA2Font, hA2ForeColor, headerArea2, hdFormat);

	String s = "Current: $" + curPlayer.money + " ( + " + curPlayer.turnIncome + ")";
	g.DrawString(s, ImageHolder.arial14, Brushes.Blue, HELP_X, 60);

	Utility.board.UpdateStratMap(g);

	// The board is drawn onto the double-size bitmap. Only the viewport rectangle is copied 1:1 to
	// the same place on screen, so board drawing outside the viewport is cut off.
	Graphics gBig = Graphics.FromImage(bigscreen);
	gBig.FillRectangle(Brushes.Black, 0, 0, clientArea.Width*2, clientArea.Height*2);
	Utility.board.draw(gBig);
	gBig.Dispose();
        g.DrawImage(bigscreen, new Rectangle(MAPV_X, MAPV_Y, MAPV_WIDTH, MAPV_HEIGHT), 
	    new Rectangle(MAPV_X, MAPV_Y, MAPV_WIDTH, MAPV_HEIGHT), GraphicsUnit.Pixel);

	updHelpArea(g);

	//overlay buttons onto screen
	continueButton.drawButton(g);
	upButton.drawButton(g);
	downButton.drawButton(g);
	leftButton.drawButton(g);
	rightButton.drawButton(g);

	//Print gridx/gridy for debugging
	HGrid gr;
	// The grid used to turn mouse pixels into grid coordinates depends on whether dispc is even or
	// odd.
	if((Utility.dispc%2) == 0)	gr = Utility.hgrid;
	else gr = Utility.ogrid;
	
	Point gridPt = gr.hwhere(mouseX, mouseY);
	g.DrawString("Gridx=" + gridPt.X + ",y=" + gridPt.Y, ImageHolder.arial14, Brushes.Black, new Point(20,5));

	//Print mouse x/y for debugging
	g.DrawString("Mousex=" + mouseX + ",y=" + mouseY, ImageHolder.arial14, Brushes.Black, new Point(620,5));

	g.Dispose();
    }

    // 0:  start if sTurn is true, else update screen.
    public void Start(Boolean sTurn) {
	continueButton.SetDefaultTextColor();
	upButton.SetDefaultTextColor();
	downButton.SetDefaultTextColor();
	leftButton.SetDefaultTextColor();
	rightButton.SetDefaultTextColor();

	// When sTurn is false, the existing game state is kept and only the screen is redrawn.
	if(sTurn == false)
	{
	    UpdateScreen();
	    return;
	}

	boardX = -3;
	boardY = -3;
	boardMa = Square.MouseArea.NONE;
	turn = 1;
	winSide = ImageHolder.ArmyColor.INVALID;

	// Play restarts at the first player of the first alliance, on turn 1, with no winner.
	Utility.allist.curidx = 0;	//go back to the beginning of the alliance list
	Alliance ally = Utility.allist.get_curalliance();
	ally.curidx = 0;		//go back to the beginning of the player list.
	curSide = ally.get_curplayer();	// pull out first player
	startTurn();
    }

    // 0: finish
    public void Finish() {
    }

    // 0: initiate the turn by getting the right empire, changing the header, and
    // updating the screen
    void startTurn() {

	     //find the right person whose turn it is.
	curPlayer = Utility.allist.get_player(curSide);
	
	// cta is INVALID only on a human turn. updHelpArea shows the computer-turn panel whenever cta
	// is anything else.
	if(curPlayer.owner != 'h') cta = CompTurnArea.THINK;
	else cta = CompTurnArea.INVALID;

	if(curPlayer == null)
	{
	    MyLog.WriteLine("startTurn: Can't find empire '" + curSide + "'");
	    return;
	}
		// change turn income if appropriate for sides gained or lost
		// sets all squares to Passive contour map
		// sets armies' phasing bit
		// marks all armies movable
		// heal units, if side has a priest, bonus if also has a general
	Utility.board.StartTurnActions(curSide);

	Utility.board.setLightPassive(curSide);
	//update current side's armies with correct phasing bits.
	Utility.board.SetPhasingArmy(curSide);
	Utility.board.MarkArmiesUnmoved();
	Utility.board.HealUnits(curSide, true);

	turnString = "Turn " + turn + " - " + curSide;
	// The header box is the text size plus TURN_Y padding, centred in a 60-pixel band. For
	// example, a text height of 27 becomes 37, and h = 10 + (60 - 37) / 2 = 21.
	Size hA2FontSize= TextRenderer.MeasureText(turnString, hA2Font);
	hA2FontSize.Height += TURN_Y;
	hA2FontSize.Width += TURN_Y;
	int w = HELP_X;		// area to right of board
	int h = TURN_Y + (60 - hA2FontSize.Height)/2;	// next to vict display
	headerArea2 = new Rectangle(w, h, hA2FontSize.Width, hA2FontSize.Height);

	switch(curSide)
	{
	    case ImageHolder.ArmyColor.GRAY:
			hA2ForeColor = Brushes.Gray;
			hA2BackColor = Brushes.Black;
			break;
	    case ImageHolder.ArmyColor.RED:
			hA2ForeColor = Brushes.Red;
			hA2BackColor = Brushes.Black;
			break;
	    case ImageHolder.ArmyColor.WHITE:
			hA2ForeColor = Brushes.White;
			hA2BackColor = Brushes.Black;
			break;
	    case ImageHolder.ArmyColor.YELLOW:
			hA2ForeColor = Brushes.Yellow;
			hA2BackColor = Brushes.Black;
			break;
	    case ImageHolder.ArmyColor.CYAN:
			hA2ForeColor = Brushes.Cyan;
			hA2BackColor = Brushes.Black;
			break;
	    // Colours not listed here get yellow text on red.
	    default:
			hA2ForeColor = Brushes.Yellow;
			hA2BackColor = Brushes.Red;
			break;
	}

	Point richPt = Utility.board.FindRichestSquare(curSide);

	CenterMap(richPt.X, richPt.Y);
	UpdateScreen();
    }

	/******************************************************************
	* end of current side's turn
	*	- resolves combats in each square
	*	- changes ownership of squares as appropriate
	*	- heals units
	*	- checks for a winner, else moves on to the next player
	******************************************************************/
    Boolean EndTurn_Check()
    {
	// Once the game is over, no more combats or turn changes happen.
	if(Utility.gameOver) return true;

	// do combats for each square.
	Utility.board.DoCombats(Utility.allist);

	//change allegiance of any Squares as appropriate; show allegiance change letter
	Utility.board.ChangeOwnerships();

	// heal units, if side has a priest, bonus if also has a general
	Utility.board.HealUnits(curSide, false);

	winSide = Utility.board.CheckWinner(Board.VICTORY.PERC_75);
	if(winSide != ImageHolder.ArmyColor.INVALID)	// Somebody won?
	{
	    Utility.gameOver = true;
	    MyLog.WriteLine("EndTurn_Check: There was a winner, winSide=" + winSide);
	    return true;
	}
	else
	{
	    //find the right person whose turn it is.
	    Player ed;
	    Alliance al;

	    al = Utility.allist.get_curalliance();
	    // Advances to the next player in the current alliance. Past the last player it moves to
	    // the next alliance, and past the last alliance it goes back to the first and increments
	    // turn. Players who cannot be found, or whose owner is '0', are skipped. At least one
	    // other kind of player must exist for this to end.
	    do {
		if(al.curidx < (al.size()-1) )
			al.curidx++;		// move to next person
		else
		{
		    if(Utility.allist.curidx < (Utility.allist.size()-1))
			Utility.allist.curidx++;	// move to next side
		    else
		    {
			turn++;
			Utility.allist.curidx = 0;	// move to first side.
		    }
		    al = Utility.allist.get_curalliance();
		    al.curidx = 0;
		}
		al = Utility.allist.get_curalliance();
		curSide = al.get_curplayer();
		ed = al.find_player(curSide);
	    } while(ed == null || ed.owner == '0');	// go until we find someone.

	    startTurn();
	    return false;
	}
    }

	//Select army, brings up the split dialog and fixes army positions.
    void ToggleArmy(Square sq, Graphics g)
    {
	MyLog.WriteLine("ToggleArmy: start, sq.row=" + sq.row + ", col=" 
	    + sq.col + "\n");

	// Clicking the army that is already selected deselects it instead of opening the split dialog.
	Boolean toggleCurrArmy = ((Utility.currentArmy != null) && 
	    ((Utility.currentArmy == sq.getArmy1()) 
	    || (Utility.currentArmy == sq.getTempArmy())));

	if( toggleCurrArmy )
	{
	    MyLog.WriteLine("ToggleArmy:2:\n", MyLog.Level.MODERATE);
	    Utility.board.deSelectAllArmy(curSide);
	    UpdateScreen();
	    DrawScreen(g);
	    return;
	}
	    
	Square csq;
	if(Utility.currentArmy != null)
	{
	    MyLog.WriteLine("ToggleArmy:3:\n");
	    csq = Utility.board.FindArmy(Utility.currentArmy);
	    if(csq == null)
	    {
		MyLog.WriteLine("ToggleArmy: should be current army, but can't find it.\n");
	    }
	    else Utility.board.deSelectAllArmy(curSide);
	}

	MyLog.WriteLine("ToggleArmy:4:", MyLog.Level.MODERATE); 

	Army a = sq.getArmy1();
	if(a == null)
	{
	    MyLog.WriteLine("ToggleArmy: should be army1, but can't find it.\n");
	    UpdateScreen();
	    DrawScreen(g);
	    return;
	}

	// The split dialog edits a copy. The army's own list is replaced only after the dialog closes,
	// through setDivList.
	DivList dlf = new DivList(a.getDivList());	// deep copy of existing list

	// used to indicate a1 has been emptied to army2 or tempArmy
	// new can be empty to also use toArmy.
	DivList dlt = new DivList();
	
	int argLen;
	Player pl = Utility.allist.get_player(a.own);	// get player for split dialog
	String pname = "unknown";
	if(pl != null)  pname = pl.name;
	ArmySplit armySplitDlg = new ArmySplit(ref dlf, ref dlt, out argLen, pname);
	armySplitDlg.ShowDialog();
	armySplitDlg.Dispose();

	int strongestArmy = Utility.board.StrongestArmy();

	//match the image for the new shape.
	if(dlf.Length < 1) sq.setArmy1(null);
	else
	{
	    a.setDivList(dlf);
	    a.setArmyBitmap(strongestArmy);
	}

	Army tArmy = null;
	if(dlt.Length > 0)
	{
	    tArmy = new Army(curSide, Utility.GetNextId(), sq, dlt, strongestArmy);

	    sq.setTempArmy(tArmy);
	    Utility.currentArmy = tArmy;

	    canMoveSurround(sq.col, sq.row, true);	// turn on canmoves around currentArmy.
	}

	Utility.board.UpdateAllArmyBitmaps();

	UpdateScreen();
	DrawScreen(g);

    }

	// if turnOn is true, turn canMove on for col, row and
	// on the hexes around.  else turn off canMove.
    public void canMoveSurround(int col, int row, Boolean turnon)
    {
	Point cm;
	Square currSq = Utility.board.getSquare(col, row);
	currSq.setCanMove(turnon, curSide);

        for(Utility.HexDir dir=Utility.HexDir.N; dir <= Utility.HexDir.LASTDIR; dir++)
	{
	    cm = Utility.board.getHexinDir(col, row, dir);
	    // An X of -1 marks a neighbour off the board.
	    if(cm.X == -1) 
		continue; 
	    currSq = Utility.board.getSquare(cm.X, cm.Y);
	    currSq.setCanMove(turnon, curSide);
	}
    }

	// change square origin of Army fromA, to square toCol, toRow
	// remove from origin square, put in temporary army in dest square,
	// let it be called by merge, so strongest, phasing arrangement.
    public void MoveArmy(Army fromA, int toCol, int toRow)
    {
	if(fromA == null)
	{
	    MyLog.WriteLine("MoveArmy: fromA is null!");
	    return;
	}
	if(!Utility.board.CoordIsOnBoard(toCol,toRow))
	{
	    MyLog.WriteLine("MoveArmy: To Row or column is out of range!");
	    return;
	}

	Point fromPt = fromA.getFromPt();
	if(!Utility.board.CoordIsOnBoard(fromPt.X,fromPt.Y))
	{
	    MyLog.WriteLine("MoveArmy: Army's row or column is out of range!");
	    return;
	}
	// Moving to the square the army came from cancels the selection instead of moving.
	if(fromPt.X == toCol && fromPt.Y == toRow)
	{
	    Utility.board.deSelectAllArmy(curSide);
	    MyLog.WriteLine("MoveArmy: Army moving to same square, cancelling");
	    return;
	}

	Square fromSq = Utility.board.getSquare(fromPt.X,fromPt.Y);

	//if we don't have enough room in the destination square, can't move.
	// count divisions in fromArmy
	int numDivs = fromA.getDivList().Length;

	// count divisions in toArmy
	Square toSq = Utility.board.getSquare(toCol,toRow);

	int toNumDivs = 0;
	if(toSq.getArmy1() != null) toNumDivs = toSq.getArmy1().getDivList().Length;

	// A square holds at most 16 divisions. For example, 10 already there leaves 6 free, so a
	// 7-division move is refused and the split army is merged back.
	int numFree = (16 - toNumDivs);
	if(numFree < 1)
	{
	    MessageBox.Show("Destination square is full.", "BattleMeister", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
	    fromSq.MergeArmy1T(Utility.board.getStrongest());	    // put everything back.
	    return;
	}
	if(numFree < numDivs)
	{
	    MessageBox.Show("Destination square only has room for "
		+ numFree + " divisions.", "BattleMeister", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
	    fromSq.MergeArmy1T(Utility.board.getStrongest());	    // put everything back.
	    return;
	}

	// remove from and destroy moved army
	if(fromSq.getArmy1() != null && fromSq.getArmy1().getId() == fromA.getId())
	    fromSq.setArmy1(null);
	else if(fromSq.getArmy2() != null && fromSq.getArmy2().getId() == fromA.getId())
	    fromSq.setArmy2(null);
	else if(fromSq.getTempArmy() != null && fromSq.getTempArmy().getId() == fromA.getId())
	    fromSq.setTempArmy(null);
	else 
	{
	    MyLog.WriteLine("MoveArmy: Can't find which army!");
	    return;
	}

	// mark direction
	// change square, add to toSquare's temp army
	fromA.MarkMoved(new Point(toCol, toRow), Utility.board.getStrongest());
	toSq.setTempArmy(fromA);
	toSq.MergeArmy1T(Utility.board.getStrongest());	    // merge into the destination army.

	Utility.board.UpdateAllArmyBitmaps();
	Utility.board.setLightPassive(curSide);
    }
#endregion
    }
}
