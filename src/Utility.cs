/*
 * Holds game-wide static state, such as the board, scenario, display grids, a shared random
 * generator and an id counter, alongside helpers used across the program. The helpers read ASCII
 * text files byte by byte, map army colors to single letters and back, and work on a hex map whose
 * odd and even columns are offset by half a row. GetGeneralDistance walks that map one square at a
 * time, taking the direction from GetGeneralDirection and the next square from getDirection, and
 * uses board to stop when it leaves the map. The coordinate helpers convert between map squares
 * and a display grid through dispc and dispr.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace BattleMeister
{
    // generic in-use tools
    public static class Utility
    {
        public static Random random = new Random();
        public static RingList eringl = null;
        public static RingList oringl = null;
        /// <summary>
        /// Ids are handed out from 1000 upward by GetNextId.
        /// </summary>
        static int nextId = 1000;

        public static Board board;
        public static AllianceList allist;
        public static Scenario scenario;
        public static bool gameOver;
        static DateTime startTime;
        public static HGrid hgrid;
        public static HGrid ogrid;
        public static HGrid stratGrid;
        /// <summary>
        /// The map row and column offsets of the display grid, read by mapYtoGrid and mapXtoGrid.
        /// </summary>
        public static int dispr;
        public static int dispc;
        public static Army currentArmy;

        public static bool writeString(FileStream fs, string data)
        {
            Byte[] barray;
            // ASCII encoding turns any character above 127 into a question mark.
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            barray = encoding.GetBytes(data);
            try {
                fs.Write(barray, 0, barray.Length);
            } catch (Exception e) {
                MyLog.WriteLine("writeString: failed to write file");
                MyLog.WriteLine("Exception is: " + e.ToString());
                // Write failures are logged and reported as false instead of being thrown.
                return false;
            }
            return true;
        }

        // read a line from the file with no processing and return the string
        // if returns null then line was empty, there was an error, or
        // end of file
        public static string readRealLine(FileStream fs)
        {
            string text = null;

            while ((text = readLine(fs)) != null) {
                // An empty line comes back as an empty string, not null, so callers can tell a
                // blank line from the end of the file; only lines starting with # are skipped.
                if (text.Length < 1) {
                    return text; // empty, return
                }
                if (text[0] == '#') {
                    // it's a comment. loop around and try again
                    continue;
                } else {
                    return text;
                }
            }
            return null;
        }

        public static string readLine(FileStream fs) // throws IOException
        {
            Byte[] barray = new Byte[1];
            int b = -1;
            byte[] bline =  new byte[1025];
            int nchars = 0;
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();

            // Reads one byte at a time: a line feed ends the line, a carriage return is dropped,
            // and any other byte is kept, so the bytes a, b, CR, LF give "ab".
            while (!((b = fs.ReadByte()) == -1)) {
                bline[nchars] = Convert.ToByte(b);
                if (b == 10) {
                    // it's newline
                    break;
                } else if (b == 13) {
                    // it's CR, ignore
                } else {
                    // add to the bline buffer
                    nchars++;
                    // Lines longer than 1024 characters are cut there, and the rest comes back on
                    // the next call.
                    if (nchars >= 1024) {
                        break;
                    }
                }
            }

            // it's EOF if nchars == 0 and b == -1
            if ((b == -1) && (nchars < 1)) {
                // Null only when the stream ended before any character was read; a last line with
                // no line feed is still returned.
                return null;
            }

            // put null at the end so we can copy it into a string
            bline[nchars] = 0;
            // Only the first nchars bytes are decoded.
            string rline = encoding.GetString(bline, 0, nchars);
            return rline;
        }

        public static ImageHolder.ArmyColor ColorLetterToColor(char colorLetter)
        {
            // Letters not listed here, and b and x, give INVALID.
            switch (colorLetter) {
                case 'w': return ImageHolder.ArmyColor.WHITE; 
                case 'r': return ImageHolder.ArmyColor.RED; 
                case 'y': return ImageHolder.ArmyColor.YELLOW; 
                case 'c': return ImageHolder.ArmyColor.CYAN; 
                case 'a': return ImageHolder.ArmyColor.GRAY; 
                case 'b': return ImageHolder.ArmyColor.INVALID; 
                case 'x': return ImageHolder.ArmyColor.INVALID; 
                default: return ImageHolder.ArmyColor.INVALID; 
            }
        }

        public static char ColorToColorLetter(ImageHolder.ArmyColor color)
        {
            // Reverses ColorLetterToColor for the five named colors; any other value, INVALID
            // included, gives x.
            switch (color) {
                case ImageHolder.ArmyColor.WHITE: return 'w'; 
                case ImageHolder.ArmyColor.RED: return 'r'; 
                case ImageHolder.ArmyColor.YELLOW: return 'y'; 
                case ImageHolder.ArmyColor.CYAN: return 'c'; 
                case ImageHolder.ArmyColor.GRAY: return 'a'; 
                default: return 'x'; 
            }
        }
      
        public static bool PointInRect(Point p, Rectangle r)
        {
            // The ranges are half-open: for r = (0, 0, 10, 10), x 9 is inside and x 10 is not.
            if (p.X < r.X || p.X >= (r.X + r.Width))
                return false;
            if (p.Y < r.Y || p.Y >= (r.Y + r.Height))
                return false;
            return true;
        }

        // General direction, dist functions
        public enum HexDir {
                        SAME, // 0
            N,          // 1
                /// <summary>
                /// FIRSTDIR and LASTDIR alias N and NW, so code can step through the six real
                /// directions as 1 to 6.
                /// </summary>
                FIRSTDIR = N,
            NE,         // 2
            SE,         // 3
            S,          // 4
            SW,         // 5
            NW,         // 6
                LASTDIR = NW,
            INVALID,    // 7
        };

        public static HexDir GetGeneralDirection(Point fromPt, Point finalPt)
        {
            int dist;
            HexDir direction = HexDir.INVALID;

            // dist is integral measure of the x difference of the locations. 
            // used to calc how y compares.
            if (finalPt.Y == fromPt.Y && finalPt.X == fromPt.X) {
                direction = HexDir.SAME;
                MyLog.WriteLine("GetGeneralDirection: fromPt=" + fromPt + ", finalPt=" + finalPt + ", dir=" + direction);
                return direction;
            }

            // dist is the absolute column difference; a target more than dist * 2 rows above or
            // below counts as straight N or S, and anything closer as one of the four diagonals.
            if(finalPt.X < fromPt.X)
                dist = fromPt.X - finalPt.X;
            else
                dist = finalPt.X - fromPt.X;

            // Column parity sets the tie rules to match getDirection: from an even column a target
            // on the same row counts as SE or SW, whose neighbours keep y, and from an odd column
            // as NE or NW. So (2,5) to (3,5) gives SE, and (3,5) to (4,5) gives NE.
            if ((fromPt.X % 2) == 0) {
                // from a col 2, 4,...
                if (finalPt.Y < (fromPt.Y - (dist * 2))) {
                    direction = HexDir.N;
                } else if (finalPt.Y >= (fromPt.Y + (dist * 2))) {
                    direction = HexDir.S;
                } else if (finalPt.X > fromPt.X) {
                    if (finalPt.Y < fromPt.Y)
                        direction = HexDir.NE;
                    else
                        direction = HexDir.SE;
                } else {
                    if (finalPt.Y < fromPt.Y)
                        direction = HexDir.NW;
                    else
                        direction = HexDir.SW;
                }
            } else {
                // from a col 3,5,...
                if (finalPt.Y <= (fromPt.Y - (dist * 2))) {
                    direction = HexDir.N;
                } else if (finalPt.Y > (fromPt.Y + (dist * 2))) {
                    direction = HexDir.S;
                } else if (finalPt.X > fromPt.X) {
                    if (finalPt.Y <= fromPt.Y)
                        direction = HexDir.NE;
                    else
                        direction = HexDir.SE;
                } else {
                    if (finalPt.Y <= fromPt.Y)
                        direction = HexDir.NW;
                    else
                        direction = HexDir.SW;
                }
            }
            MyLog.WriteLine("GetGeneralDirection: fromPt=" + fromPt + ", finalPt=" + finalPt + ", dir=" + direction);
            return direction;
        }

        // find the number of squares between two squares in the 
        // general direction of the target
        public static int GetGeneralDistance(Point fromPt, Point toPt)
        {
            int dist = 0;
            HexDir dir;
            Point scanPt = new Point(fromPt.X, fromPt.Y);
            // Each pass moves one square toward toPt and counts it: from (2,5) to (4,5) it steps
            // SE to (3,5), then NE to (4,5), and returns 2; equal points return 0.
            while (true) {
                if (scanPt.Equals(toPt)) {
                    MyLog.WriteLine("GetGeneralDistance: fromPt=" + fromPt + ", toPt=" + toPt + ", dist=" + dist);
                    return dist;
                }
                dir = GetGeneralDirection(scanPt, toPt);
                if (dir == HexDir.INVALID) {
                    MyLog.WriteLine("GetGeneralDistance: fromPt=" + fromPt + ", toPt=" + toPt + " got an invalid direction!");
                    // failure
                    return -1;
                }

                Point tempPt = getDirection(scanPt.X, scanPt.Y, dir);
                if (tempPt.X == -99) {
                    MyLog.WriteLine("GetGeneralDistance: fromPt=" + fromPt + ", toPt=" + toPt + " got an invalid new point!");
                    // failure
                    return -1;
                }
                // Requires board to be set; a step off the map ends the walk with -1.
                if(! board.CoordIsOnBoard(tempPt.X,tempPt.Y)) {
                    MyLog.WriteLine("GetGeneralDistance: fromPt=" + fromPt + ", toPt=" + toPt + " went off the board!");
                    // failure
                    return -1;
                }

                scanPt.X = tempPt.X;
                scanPt.Y = tempPt.Y;
                dist++;

            }
        }

        // for debug use only, loop over various tests of GGD
        public static void testGeneral()
        {
            int col, row;
            int scol = 3;
            int srow = 2;
            // Covers an 11 by 11 block centred on (3,2), negative coordinates included, and only
            // logs the results.
            for (col = scol - 5; col <= scol + 5; col++) {
                for (row = srow - 5; row <= srow + 5; row++) {
                    Point fromPt = new Point(scol, srow);
                    Point toPt = new Point(col, row);
                    int dist = GetGeneralDistance(fromPt, toPt);
                    HexDir dir = GetGeneralDirection(fromPt, toPt);
                    MyLog.WriteLine("testGeneral: From " + fromPt + " to " + toPt + " - dist=" + dist + ", dir=" + dir);
                }
            }
        }

        // general direction function. returns the point in the specified
        // direction. works just like in hex, the y col points are based on
        // the x row, every other x row moves up/down
        public static Point getDirection(int x, int y, HexDir dir)
        {
            // In even columns the northern diagonals move up a row and the southern ones keep y;
            // in odd columns the northern ones keep y and the southern ones move down a row. From
            // (3,4), SW gives (2,5).
            if ((x % 2) == 0) {
                switch (dir) {
                    case HexDir.SAME: return new Point(x, y);
                    case HexDir.N: return new Point(x, y - 1);
                    case HexDir.NE: return new Point(x + 1, y - 1);
                    case HexDir.SE: return new Point(x + 1, y);
                    case HexDir.S: return new Point(x, y + 1);
                    case HexDir.SW: return new Point(x - 1, y);
                    case HexDir.NW: return new Point(x - 1, y - 1);
                    // (-99, -99) marks a direction with no neighbour; GetGeneralDistance checks
                    // its X value.
                    default: return new Point(-99, -99);
                }
            } else {
                switch (dir) {
                    case HexDir.SAME: return new Point(x, y);
                    case HexDir.N: return new Point(x, y - 1);
                    case HexDir.NE: return new Point(x + 1, y);
                    case HexDir.SE: return new Point(x + 1, y + 1);
                    case HexDir.S: return new Point(x, y + 1);
                    case HexDir.SW: return new Point(x - 1, y + 1);
                    case HexDir.NW: return new Point(x - 1, y);
                    default: return new Point(-99, -99);
                }
            }
        }

        // get the ringlist that a map square is in
        public static RingList GetRingList(int col)
        {
            // Even columns use eringl and odd ones oringl; a negative odd column gives -1 here and
            // also picks oringl.
            if((col) % 2 == 0)
                return eringl;
            else
                return oringl;
        }

        // mark now in milliseconds from zero time
        public static void StartMilliSeconds()
        {
            // Must be called before GetNowMilliseconds, which measures from this moment.
            startTime = DateTime.Now;
        }

        // get now in milliseconds since mark was set
        public static int GetNowMilliseconds()
        {
            TimeSpan ts = DateTime.Now - startTime;
            // The span is cut to whole milliseconds by the int cast.
            return (int)ts.TotalMilliseconds;
        }

        // get next ID value - ugh
        public static int GetNextId()
        {
            // Post-increment: the first call returns 1000 and the next 1001.
            return nextId++;
        }

        // convert map coords to grid coords
        public static int mapXtoGrid(int col)
        {
            // The display offset lands on grid column 2: with dispc 10, map column 10 becomes grid
            // column 2 and column 13 becomes 5.
            return col - dispc + 2;
        }

        public static int mapYtoGrid(int row)
        {
            return row - dispr + 2;
        }
        /// <summary>
        /// The inverse of mapXtoGrid, but the offset is passed in rather than read from dispc;
        /// gridXtoMap(2, 10) gives 10.
        /// </summary>
        public static int gridXtoMap(int gcol, int dspc)
        {
            return gcol - 2 + dspc;
        }

        /// <summary>
        /// The same inverse for rows, with the row offset passed in.
        /// </summary>
        public static int gridYtoMap(int grow, int dspr)
        {
            return grow - 2 + dspr;
        }

    }
}
