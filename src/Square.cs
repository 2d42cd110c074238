/*
 * Models one hex of the map: its grid position, owner, terrain, up to three armies (army1, army2
 * and tempArmy), and the screen rectangles used to draw and hit-test them. read loads a square
 * from one colon-separated line, but stores only army1ID. The caller must run armyIDtoObj after
 * the unit list is built to attach a copy of the army. updateScreenAreas must run before draw and
 * mouseInSquare, since both use the rectangles it computes. MergeArmy1T, DoCombat and
 * ChangeOwnership combine or fight the armies, and can change the owner.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace BattleMeister
{
    /*
     * The Square class represents one hex square on the map.
     */
    public class Square
    {
        public enum MouseArea { SQUARE, ARMY1, ARMY2, ARMY3, NONE }
        public enum Terrain { Clear, Forest, Rough, Capital, Water, Town, Count };
        public const int SQUARE_WIDTH = 120;
        public const int SQUARE_HEIGHT = 130;

        public int col;     //  x position of this square on map
        public int row;     //  y position
        public ImageHolder.ArmyColor own;   //  who owns this hex on the map
        private Army army1;
        public int army1ID = 0;     //  army1 Id is for project file read/write

        /// <summary>
        /// Screen rectangles are computed by updateScreenAreas; a zero-sized rectangle such as
        /// (-999,-999,0,0) marks an area that is not shown, and Contains never matches it.
        /// </summary>
        private Rectangle army1ScreenArea;
        private Army army2;
        private Rectangle army2ScreenArea;
        private Army tempArmy;
        private Rectangle tempArmyScreenArea;
        private Rectangle screenArea;
        private Terrain terrainType;
        private Bitmap terrainBitmap;
        private bool canMove;               //  used when selecting new square to move to
        /// <summary>
        /// The owner at the start of the turn is only stored and read through its accessors here.
        /// </summary>
        private ImageHolder.ArmyColor startTurnOwner;
        public int numBuilds;

        private const int yellow = 0;
        private const int cyan = 4;
        private const int red = 1;
        private const int white = 2;
        private const int gray = 3;
        private const int tiny = 0;
        private const int medium = 2;
        private const int huge = 4;
        private const int alpha100 = 0;
        private const int alpha50 = 2;


        public Square() { reset(); }

        /// <summary>
        /// Returns the square to an unplaced state: col and row -1, no owner, no armies, zero-sized
        /// rectangles and no terrain bitmap. canMove, startTurnOwner and numBuilds keep their old
        /// values.
        /// </summary>
        public void reset()
        {
            col = -1; row = -1;
            own = ImageHolder.ArmyColor.INVALID;
            army1ID = 0;
            army1 = null;
            army1ScreenArea = new Rectangle(-999, -999, 0, 0);
            army2 = null;
            army2ScreenArea = new Rectangle(-999, -999, 0, 0);
            tempArmy = null;
            tempArmyScreenArea = new Rectangle(-999, -999, 0, 0);
            screenArea = new Rectangle(-999, -999, 0, 0);
            terrainType = Terrain.Clear;
            terrainBitmap = null;
        }

        //  This function will return null (same as "OK") on success.
        //  Look for the line:
        //  col:row:own:terrain:army1ID:obj
        //  Read until ENDBOARD line.  Then return.
        //  We must do the obj2id conversion AFTER reading all the
        //  armies.  We cannot do it here.  Must be done by the caller.
        public string read(FileStream fs, int wmax, int hmax)
        {
            string line = null;

            // Results: "EOF" at end of file, "ENDBOARD" at the terminator line, "BAD" for a line
            // without exactly six fields, "INVALID" for coordinates outside wmax by hmax,
            // otherwise null. A non-numeric field makes Convert.ToInt32 throw, and that exception
            // leaves this method.
            if ((line = Utility.readRealLine(fs)) == null)
            {
                MyLog.WriteLine("Square.read: Unexpected EOF!");
                return "EOF";
            }
            if (line.CompareTo("ENDBOARD") == 0) return "ENDBOARD";
            // E.g. "3:5:R:1:12:0" splits into six fields, giving col 3, row 5, terrain 1 (Forest)
            // and army1ID 12.
            string[] sp = line.Split(new char[] {':'});
            int cnt = sp.Length;
            if (cnt != 6) return "BAD";
            col = Convert.ToInt32(sp[0]);
            row = Convert.ToInt32(sp[1]);
            own = Utility.ColorLetterToColor(sp[2][0]);
            int t = Convert.ToInt32(sp[3]);
            army1ID = Convert.ToInt32(sp[4]);
            army1 = null;
            char o = sp[5][0];

            // Check for valid col/row
            if (col < 0 || col >= wmax || row < 0 || row >= hmax)
            {
                MyLog.WriteLine("Square.read: got invalid coord col=" + col + ", row=" + row);
                return "INVALID";
            }
            //  Set the terrain bitmap by terrain type
            if (t < 0 || t >= (int)Terrain.Count)
                terrainType = Terrain.Clear; //  unknown, default to clear
            else
                terrainType = (Terrain)(t);

            // The bitmap starts at LIGHT_50 whatever the owner; setCanMove later chooses the light
            // for the current side.
            terrainBitmap = ImageHolder.getTerrainBitmap(terrainType, ImageHolder.TerrainLight.LIGHT_50);
            return null;
        }

        public int write(FileStream fs)
        {
            //  Set army1 id from army1 object
            if (army1 != null) army1ID = army1.getId();
            else if (army2 != null) army1ID = army2.getId();
            else army1ID = 0;
            int trnType = (int)terrainType;
            // The obj field is always written as 0, and a header comment line is written before
            // each square's data line.
            int objtype = 0;
            Utility.writeString(fs, "# over:down:own:terrain:armyid:obj\n");
            Utility.writeString(fs, col + ":" + row + ":" + Utility.ColorToColorLetter(own) + ":" + trnType + ":" + army1ID + ":" + objtype + "\n");
            return 0;
        }

        public void armyIDtoObj(UnitList unlist)
        {
            // find returns the list's object, but the square keeps an Army.copy of it; an id with
            // no match leaves army1 null.
            Army a = unlist.find(army1ID);
            army1 = a == null ? null : Army.copy(a);
        }

        public void updateScreenAreas()
        {
            HGrid hg;
            // Two grids alternate on the parity of Utility.dispc: even values use hgrid, odd
            // values use ogrid.
            if (Utility.dispc % 2 == 0) hg = Utility.hgrid;
            else hg = Utility.ogrid;

            int xgrid = Utility.mapXtoGrid(col);
            int ygrid = Utility.mapYtoGrid(row);

            //  If off map , set to empty area
            if (xgrid < 0 || xgrid >= HGrid.HGRIDCMAX || ygrid < 0 || ygrid >= HGrid.HGRIDRMAX)
            {
                screenArea = new Rectangle(-999, -999, 0, 0);
                army1ScreenArea = new Rectangle(-999, -999, 0, 0);
                army2ScreenArea = new Rectangle(-999, -999, 0, 0);
                tempArmyScreenArea = new Rectangle(-999, -999, 0, 0);
                return;
            }
            screenArea = hg.hpixel(xgrid, ygrid);
            // getArmyDisplayOffset stacks the armies at y offsets 5, 45 and 85 and right-aligns
            // them 5 pixels from the edge; e.g. a 40-pixel-wide bitmap gets x offset 120 - 40 - 5
            // = 75.
            int xoff = 0;
            int yoff = 0;
            Bitmap bmp;
            if (army1 != null)
            {
                bmp = army1.getBitmap();
                getArmyDisplayOffset(1, bmp, ref xoff, ref yoff);
                army1ScreenArea = new Rectangle(
                    screenArea.X + xoff,
                    screenArea.Y + yoff,
                    bmp.Width,
                    bmp.Height);
            }
            else army1ScreenArea = new Rectangle(0, 0, 0, 0);
            if (army2 != null)
            {
                bmp = army2.getBitmap();
                getArmyDisplayOffset(2, bmp, ref xoff, ref yoff);
                army2ScreenArea = new Rectangle(
                    screenArea.X + xoff,
                    screenArea.Y + yoff,
                    bmp.Width,
                    bmp.Height);
            }
            else  army2ScreenArea = new Rectangle(0, 0, 0, 0);
            if (tempArmy != null)
            {
                bmp = tempArmy.getBitmap();
                getArmyDisplayOffset(3, bmp, ref xoff, ref yoff);
                tempArmyScreenArea = new Rectangle(
                    screenArea.X + xoff,
                    screenArea.Y + yoff,
                    bmp.Width,
                    bmp.Height);
            }
            else tempArmyScreenArea = new Rectangle(0, 0, 0, 0);
        }

        public void draw(Graphics g)
        {
            if (screenArea.Width < 1 || screenArea.Height < 1) return;  //  off display, don't show
            g.DrawImage(terrainBitmap, screenArea.X, screenArea.Y);

            // The border is drawn after the terrain and before the armies, so army images are
            // drawn over it.
            drawBorder(g);

            Bitmap bmp;
            if (army1 != null)
            {
                bmp = army1.getBitmap();
                g.DrawImage(bmp, army1ScreenArea.X, army1ScreenArea.Y);
            }
            if (army2 != null)
            {
                bmp = army2.getBitmap();
                g.DrawImage(bmp, army2ScreenArea.X, army2ScreenArea.Y);
            }
            if (tempArmy != null)
            {
                bmp = tempArmy.getBitmap();
                g.DrawImage(bmp, tempArmyScreenArea.X, tempArmyScreenArea.Y);
            }
        }

        public MouseArea mouseInSquare(int mx, int my)
        {
            //  Armies have an image area, square only has the hex area
            Point mousePoint = new Point(mx, my);
            // Army rectangles are tested only when the point lies inside the hex, in the order
            // army1, army2, tempArmy; e.g. a point on army2's image returns ARMY2, and anywhere
            // else in the hex returns SQUARE.
            if (screenArea.Contains(mousePoint))
            {
                if (army1ScreenArea.Contains(mousePoint)) return MouseArea.ARMY1;
                if (army2ScreenArea.Contains(mousePoint)) return MouseArea.ARMY2;
                if (tempArmyScreenArea.Contains(mousePoint)) return MouseArea.ARMY3;
                return MouseArea.SQUARE;
            }
            return MouseArea.NONE;
        }

        public void logit(MyLog.Level lvl)
        {
            string s1 = "screenArea=(" + screenArea.X + "," + screenArea.Y + "," + screenArea.Width + "," + screenArea.Height + ")";
            string s2 = "army1Area=(" + army1ScreenArea.X + "," + army1ScreenArea.Y + "," + army1ScreenArea.Width + "," + army1ScreenArea.Height + ")";
            string s3 = "army2Area=(" + army2ScreenArea.X + "," + army2ScreenArea.Y + "," + army2ScreenArea.Width + "," + army2ScreenArea.Height + ")";
            string s4 = "tempArmyArea=(" + tempArmyScreenArea.X + "," + tempArmyScreenArea.Y + "," + tempArmyScreenArea.Width + "," + tempArmyScreenArea.Height + ")";
            string s5 = "null";
            if (terrainBitmap != null) s5 = "set";
            MyLog.WriteLine(s1 + ", a1=" + s2 + ", a2=" + s3 + ", ta=" + s4, lvl);
            MyLog.WriteLine("        colrow=[" + col + "," + row + "],  own=" + own +
                ", army1ID=" + army1ID + ", terrain=" + getTerrainString() + ", tBitmap=" + s5 + ". Armies:", lvl);
            if (army1 == null) MyLog.WriteLine("       Army1 is null", lvl);
            else army1.logit(lvl);
            if (army2 == null) MyLog.WriteLine("       Army2 is null", lvl);
            else army2.logit(lvl);
            if (tempArmy == null) MyLog.WriteLine("       tempArmy is null", lvl);
            else tempArmy.logit(lvl);
        }

        public string getTerrainString() 
        {
            return terrainToString(terrainType);
        }

        /// <summary>
        /// Count maps to "Count", and any value outside the enum maps to "UNKNOWN".
        /// </summary>
        public static string terrainToString(Terrain terrainType)
        {
            switch (terrainType)
            {
                case Terrain.Clear: return "Clear";
                case Terrain.Forest: return "Forest";
                case Terrain.Rough: return "Rough";
                case Terrain.Capital: return "Capital";
                case Terrain.Town: return "Town";
                case Terrain.Water: return "Water";
                case Terrain.Count: return "Count";
                default: break;
            }
            return "UNKNOWN";
        }

        public static Square copy(Square sq)
        {
            // MemberwiseClone copies every field; then each non-null army is replaced with
            // Army.copy, so the two squares don't share army objects. Rectangles are structs and
            // are copied, but the terrain bitmap reference is shared.
            Square r = (Square)sq.MemberwiseClone();
            if (sq.army1 != null) r.army1 = Army.copy(sq.army1);
            if (sq.army2 != null) r.army2 = Army.copy(sq.army2);
            if (sq.tempArmy != null) r.tempArmy = Army.copy(sq.tempArmy);
            return r;
        }

        public void DrawStratMap(Graphics g, Rectangle rt)
        {
            // The inner box is 2 pixels in from each edge, so the owner or water colour stays
            // visible as a frame.
            Rectangle inside = new Rectangle(rt.X + 2, rt.Y + 2, rt.Width - 4, rt.Height - 4);
            Brush b = ImageHolder.ArmyColorToBrush(own);
            if (terrainType == Terrain.Water) b = Brushes.Blue;
            g.FillRectangle(b, rt);
            if (terrainType == Terrain.Capital || terrainType == Terrain.Town)
                g.FillRectangle(Brushes.Black, inside);

            // This fill comes last, so a square with any army shows light gray inside, even on a
            // town or capital.
            if (army1 != null || army2 != null || tempArmy != null)
                g.FillRectangle(Brushes.LightGray, inside);
        }

        /// <summary>
        /// Folds tempArmy into army1. If army1 exists, tempArmy is merged into it; otherwise
        /// tempArmy is moved into the army1 slot. Utility.currentArmy is cleared when it points at
        /// tempArmy, so it does not keep the removed army. The bitmap is then reset from
        /// strongestArmy. Without a tempArmy, nothing changes.
        /// </summary>
        public void MergeArmy1T(int strongestArmy)
        {
            //  Remap bitmap later after merge
            if (tempArmy != null)
            {
                if (army1 != null)
                {
                    //  Merge template into army1
                    army1.mergeInto(tempArmy, strongestArmy);
                    if (Utility.currentArmy == tempArmy) Utility.currentArmy = null;
                    tempArmy = null;
                }
                else
                {
                    army1 = tempArmy;    //  swap tempArmy and army1
                    if (Utility.currentArmy == tempArmy) Utility.currentArmy = null;
                    tempArmy = null;
                }
                army1.setArmyBitmap(strongestArmy);
            } //  otherwise do nothing
        }

        public bool Army1Full()
        {
            if (army1 == null) return false;
            DivList dlist = army1.getDivList();
            // Full means army1 holds 16 or more divisions; a square with no army1 is never full.
            if (dlist.Length < 16) return false;
            return true;
        }

        public ImageHolder.TerrainLight getHexLight(ImageHolder.ArmyColor curSide)
        {
            // Squares owned by the current side use LIGHT_50, and all others use DARK_50.
            return own == curSide ? ImageHolder.TerrainLight.LIGHT_50 : ImageHolder.TerrainLight.DARK_50;
        }

        /// <summary>
        /// Marking a square as a move target lights it fully; clearing the mark restores the
        /// owner-based light from getHexLight.
        /// </summary>
        public void setCanMove(bool active, ImageHolder.ArmyColor curSide)
        {
            ImageHolder.TerrainLight light;
            if (active)
            {
                canMove = true;
                light = ImageHolder.TerrainLight.LIGHT_100;
            }
            else
            {
                canMove = false;
                light = getHexLight(curSide);
            }
            Bitmap saveBitmap = ImageHolder.getTerrainBitmap(GetTerrainType(), light);
            setTerrainBitmap(saveBitmap);
        }

        /// <summary>
        /// The owner changes only when all present armies share one owner; e.g. army1 RED with
        /// army2 WHITE returns early and keeps own, and a square with no armies keeps its owner.
        /// </summary>
        public void ChangeOwnership()
        {
            ImageHolder.ArmyColor newowner = ImageHolder.ArmyColor.INVALID;
            if (army1 != null) newowner = army1.own;
            if (army2 != null)
            {
                if (army2.own != newowner && newowner != ImageHolder.ArmyColor.INVALID)
                    return;
                newowner = army2.own;
            }
            if (tempArmy != null)
            {
                if (tempArmy.own != newowner && newowner != ImageHolder.ArmyColor.INVALID)
                    return;
                newowner = tempArmy.own;
            }
            //  Change ownership
            if (newowner != ImageHolder.ArmyColor.INVALID)
                own = newowner;
        }

        /// <summary>
        /// Returns the highest getStrength among the present armies, or -1 when the square has
        /// none.
        /// </summary>
        public int StrongestArmy()
        {
            int strongestArmy = -1;
            int thisArmy;
            if (army1 != null)
            {
                thisArmy = army1.getStrength();
                if (thisArmy > strongestArmy) strongestArmy = thisArmy;
            }
            if (army2 != null)
            {
                thisArmy = army2.getStrength();
                if (thisArmy > strongestArmy) strongestArmy = thisArmy;
            }
            if (tempArmy != null)
            {
                thisArmy = tempArmy.getStrength();
                if (thisArmy > strongestArmy) strongestArmy = thisArmy;
            }
            return strongestArmy;
        }


        /* 
         * Handles combat.
         * If one army is missing, nothing happens.
         * The Battle class uses a pair of DivList objects, with the idea being
         * we pass in a copy, and let the battle do anything to it.  At the end,
         * if one DivList has become empty, that army is defeated.  If the lists
         * still have stuff in them, put the copies back.
         */
        public void DoCombat(int strongestArmy, AllianceList al)
        {
            // Combat needs both an attacker (army1) and a defender (army2); with either missing,
            // nothing happens.
            if (army1 == null || army2 == null) return; //  Shouldn't occur

            ImageHolder._shoot.Play();

            MyLog.WriteLine("DoCombat:5:\n");

            //  Create DivLists to send to the Battle
            DivList dlist1 = new DivList(army1.getDivList());
            DivList dlist2 = new DivList(army2.getDivList());
            int attholdsq;
            Player a_player;
            Player d_player;
            // Each player is looked up by the owner of the first division in its list, so both
            // armies are expected to have at least one division.
            a_player = al.get_player(dlist1.GetItem(0).own);
            d_player = al.get_player(dlist2.GetItem(0).own);
            Battle bat = new Battle(ref dlist1, a_player.name, ref dlist2, d_player.name, out attholdsq);
            // ShowDialog is modal and blocks until the battle window closes; the outcome is then
            // read from the two lists.
            bat.ShowDialog();
            bat.Dispose();

            //  Outcome, a division may be missing from one of the divlists
            //  army 1: attacker
            //  army 2: defender
            if (dlist1.Length < 1)
                setArmy1(null); //  attacker defeated
            else
            {
                army1.setDivList(dlist1);
                //    need to do merge/remap , i.e. set starting type for army bitmap
                army1.setArmyBitmap(strongestArmy);
            }
            if (dlist2.Length < 1)
                setArmy2(null); //  defender defeated
            else
            {
                army2.setDivList(dlist2);
                army2.setArmyBitmap(strongestArmy);
            }
        }

        public Army getArmy1() { return army1; }
        public void setArmy1(Army val) { army1 = val; }
        public Army getArmy2() { return army2; }
        public void setArmy2(Army val) { army2 = val; }
        public Army getTempArmy() { return tempArmy; }
        public void setTempArmy(Army val) { tempArmy = val; }
        public Bitmap getTerrainBitmap() { return terrainBitmap; }
        public void setTerrainBitmap(Bitmap bm) { terrainBitmap = bm; }
        public ImageHolder.ArmyColor getStartTurnOwner() { return startTurnOwner; }
        public void setStartTurnOwner(ImageHolder.ArmyColor ac) { startTurnOwner = ac; }
        public bool getCanMove() { return canMove; }
        public Terrain GetTerrainType() { return terrainType; }

        private void getArmyDisplayOffset(int armynum, Bitmap b, ref int xoff, ref int yoff)
        {
            // With no bitmap, the offsets push the army image 999 pixels up and to the left of the
            // hex.
            if (b == null)
            {
                xoff = -999;
                yoff = -999;
            }
            else
            {
                // Slots 1 to 3 sit 40 pixels apart vertically; any other number is treated as slot
                // 1.
                switch (armynum)
                {
                    case 1: yoff = 5; break;
                    case 2: yoff = 45; break;
                    case 3: yoff = 85; break;
                    default: yoff = 5; break;
                }

                if (b == null) xoff = 0;
                else xoff = SQUARE_WIDTH - b.Width - 5;
            }
        }

        /// <summary>
        /// Width-1 and Height-1 keep the outline inside screenArea, because DrawRectangle covers
        /// one pixel more than the given size.
        /// </summary>
        private void drawBorder(Graphics g)
        {
            if (own == ImageHolder.ArmyColor.RED)
                g.DrawRectangle(Pens.Red, screenArea.X, screenArea.Y, screenArea.Width-1, screenArea.Height-1);
            else if (own == ImageHolder.ArmyColor.WHITE)
                g.DrawRectangle(Pens.White, screenArea.X, screenArea.Y, screenArea.Width-1, screenArea.Height-1);
            else if (own == ImageHolder.ArmyColor.GRAY)
                g.DrawRectangle(Pens.Gray, screenArea.X, screenArea.Y, screenArea.Width-1, screenArea.Height-1);
            else if (own == ImageHolder.ArmyColor.YELLOW)
                g.DrawRectangle(Pens.Yellow, screenArea.X, screenArea.Y, screenArea.Width-1, screenArea.Height-1);
            else if (own == ImageHolder.ArmyColor.CYAN)
                g.DrawRectangle(Pens.Cyan, screenArea.X, screenArea.Y, screenArea.Width-1, screenArea.Height-1);
            else  //  For no owner:  black
                g.DrawRectangle(Pens.Black, screenArea.X, screenArea.Y, screenArea.Width-1, screenArea.Height - 1);
        }

        public void HealUnits(ImageHolder.ArmyColor ac, bool startFlag)
        {
            // Only army1 is healed, and only when it belongs to side ac. Its bitmap is refreshed
            // from the board-wide strongest army only when HealUnits returns true.
            if (army1 != null)
            {
                if (army1.own == ac)
                {
                    if (army1.HealUnits(startFlag))
                        army1.setArmyBitmap(Utility.board.StrongestArmy());
                }
            }
        }

        //  Returns income based on terrain of this square
        public int GetIncome()
        {
            int pts;
            // Water, and any other terrain not listed, falls to the default case and earns 0
            // points.
            switch (terrainType)
            {
                case Terrain.Capital: pts = 30; break;
                case Terrain.Town: pts = 22; break;
                case Terrain.Clear: pts = 10; break;
                case Terrain.Forest: pts = 5; break;
                case Terrain.Rough: pts = 5; break;
                default: pts = 0; break;
            }
            return pts;
        }
    }
}
