using System;
using System.Resources;
using System.Security.Cryptography;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Timers;

namespace BattleMeister
{
    /// <summary>
    /// Represents a single div in the game map (and in the client UI).
    /// </summary>
    public class Div
    {
        /// <summary>
        /// Base strength multiple. Infantry is unmodified.
        /// </summary>
        public const int INF_POWER = 10;
        /// <summary>
        /// Mechanized divisions are naturally stronger due to having wheels and tracks.
        /// </summary>
        public const int MECH_POWER = 13;
        /// <summary>
        /// Armored divisions are stronger than mechanized divisions.
        /// </summary>
        public const int ARM_POWER = 16;
        public const int INF_COST = 50;
        public const int MECH_COST = 80;
        public const int ARM_COST = 120;
        /// <summary>
        /// Strength is HP times the power multiple. Full infantry is 100 * 10 = 1000 and full armor
        /// is 140 * 16 = 2240.
        /// </summary>
        public const int INF_HP = 100;
        public const int MECH_HP = 120;
        public const int ARM_HP = 140;

        public Point fromXY;
        public Point toXY;
        public bool isMoved;
        public bool isFought;
        public ImageHolder.ArmyColor own;
        public int id;
        /// <summary>
        /// COUNT is the number of real types and serves as the upper bound when reading. NONE marks
        /// a missing or invalid type.
        /// </summary>
        public enum Type { INF, MECH, ARM, COUNT, NONE };
        public Div.Type type;
        private int chp;
        private int mhp;

        /// <summary>
        /// Empty unit constructor.
        /// </summary>
        public Div()
        {
            own = ImageHolder.ArmyColor.INVALID;
            // id -1 and type NONE mark an empty div. getPowerMult gives 1 for NONE, so the
            // strength is just chp, here 0.
            id = -1;
            fromXY = new Point(-1, -1);
            toXY = new Point(-1, -1);
            type = Div.Type.NONE;
            chp = 0;
            mhp = 0;
            isMoved = false;
            isFought = false;
        }

        /// <summary>
        /// Initializes a div from parameters
        /// </summary>
        /// <param name="ac">Color of army</param>
        /// <param name="tp">Type of unit. See Div.Type</param>
        /// <param name="moved">Initial state of isMoved</param>
        /// <param name="loc">Point giving both from and to of the original starting location</param>
        public Div(ImageHolder.ArmyColor ac, Div.Type tp, bool moved, Point loc)
        {
            own = ac;
            type = tp;
            fromXY = loc;
            toXY = loc;
            // Each new div takes a fresh id.
            id = Utility.GetNextId();
            isMoved = moved;
            isFought = false;
            switch (tp)
            {
                case Div.Type.INF: mhp = INF_HP; break;
                case Div.Type.MECH: mhp = MECH_HP; break;
                case Div.Type.ARM: mhp = ARM_HP; break;
                // An unknown type still gets infantry HP, but its power multiple is 1.
                default:
                    MyLog.WriteLine("Div(ac, tp, moved): Unknown unit type!");
                    mhp = INF_HP;
                    break;
            }
            chp = mhp;
        }

        /// <summary>
        /// Reads an entire div entity from disk.
        /// </summary>
        /// <param name="fs">Stream from FileStream.Open()</param>
        /// <param name="loc">Point giving both From and To of the unit</param>
        /// <returns>Returns null on success. Returns "EOF" on EOF, "ENDDIV" on the
        /// end marker, or "BAD" for any invalid file data.</returns>
        public string read(FileStream fs, Point loc)
        {
            string buf1;
            // Read the unit description.
            if ((buf1 = Utility.readRealLine(fs)) == null)
            {
                MyLog.WriteLine("Div.read: Unexpected EOF!");
                return "EOF";
            }
            // The end marker is checked before splitting, so ENDDIV is never treated as a
            // malformed line.
            if (buf1.CompareTo("ENDDIV") == 0) return "ENDDIV";
            // owner:id:type:chp:mhp
            string[] sarr = buf1.Split(':');
            int sarrlen = sarr.Length;
            // Exactly five colon-separated fields are required, and the location is assigned only
            // after this check. A non-numeric field makes Convert.ToInt32 throw, and an empty
            // owner field fails on sarr[0][0]; neither case returns "BAD".
            if (sarrlen != 5)
            {
                return "BAD";
            }
            fromXY = loc;
            toXY = loc;
            own = Utility.ColorLetterToColor(sarr[0][0]);
            id = Convert.ToInt32(sarr[1]);
            int tp = Convert.ToInt32(sarr[2]);
            // The type is parsed before the HP fields because -1 there means the default for that
            // type: "-1" on a MECH becomes 120. An out-of-range type becomes NONE, whose default
            // is 100.
            if (tp < 0 || tp >= (int)Div.Type.COUNT)
            {
                type = Div.Type.NONE;
            }
            else type = (Div.Type)tp;
            chp = Convert.ToInt32(sarr[3]);
            if (chp == -1) chp = GetDefaultHP(type);
            mhp = Convert.ToInt32(sarr[4]);
            if (mhp == -1) mhp = GetDefaultHP(type);
            return null;
        }

        /// <summary>
        /// Method to write this entire Div to disk
        /// </summary>
        /// <param name="fs">Open FileStream</param>
        /// <returns>Returns null on success, or an Error string</returns>
        public string write(FileStream fs)
        {
            // Write the unit description.
            char ownch = Utility.ColorToColorLetter(own);
            int t = (int)type;

            // Field order and separators match what read() expects, so a written div reads back.
            // The type is written as its number.
            if (!Utility.writeString(fs, "" + ownch + ":" + id + ":" + t + ":" + chp + ":" + mhp + "\n"))
                return "Unable to write division ID " + id;

            return null;
        }

        /// <summary>
        /// Logs me out to the log file.
        /// </summary>
        /// <param name="lvl">Level at which to output the div.logit message</param>
        public void logit(MyLog.Level lvl)
        {
            MyLog.WriteLine("div.logit: own=" + own +
                ", id=" + id +
                ", type=" + ConvTypeToString(type) +
                ", chp=" + chp +
                ", mhp=" + mhp, lvl);
            MyLog.WriteLine("            fromXY=(" + fromXY.X + "," + fromXY.Y + "), toXY=(" + toXY.X + "," + toXY.Y + ")" +
                ", isMoved=" + isMoved +
                ", isFought=" + isFought +
                ", strength=" + getStrength(), lvl);
        }

        /// <summary>
        /// Gets the size class of this unit.
        /// </summary>
        /// <param name="strongest">Need the strongest strength of all divs on the map</param>
        /// <returns>Returns the ArmySize straight from ImageHolder</returns>
        public ImageHolder.ArmySize getSize(int strongest)
        {
            int myStrength = getStrength();
            // Size is relative to the strongest div: 1000 against 2240 is 0.45, which is MEDIUM.
            // With strongest 0 the double division yields infinity or NaN, and both fall through
            // to HUGE.
            double ratio = (double)myStrength / (double)strongest;
            if (ratio < 0.20) return ImageHolder.ArmySize.TINY;
            if (ratio < 0.40) return ImageHolder.ArmySize.SMALL;
            if (ratio < 0.60) return ImageHolder.ArmySize.MEDIUM;
            if (ratio < 0.80) return ImageHolder.ArmySize.LARGE;
            return ImageHolder.ArmySize.HUGE;
        }

        /// <summary>
        /// Gets the strength of this unit
        /// </summary>
        /// <returns>Strength = chp * multiple based on unit type</returns>
        public int getStrength()
        {
            int mult = getPowerMult();
            return chp * mult;
        }

        /// <summary>
        /// Gets the cost of this unit type
        /// </summary>
        /// <param name="type">Unit type</param>
        /// <returns>Cost in money units</returns>
        public static int GetUnitCost(Div.Type type)
        {
            switch (type)
            {
                case Div.Type.INF: return INF_COST;
                case Div.Type.MECH: return MECH_COST;
                case Div.Type.ARM: return ARM_COST;
                default: return INF_COST;
            }
        }

        /// <summary>
        /// Gets the default HP of this unit type
        /// </summary>
        /// <param name="type">Unit type</param>
        /// <returns>100, 120, or 140 HP</returns>
        public static int GetDefaultHP(Div.Type type)
        {
            switch (type)
            {
                case Div.Type.INF: return INF_HP;
                case Div.Type.MECH: return MECH_HP;
                case Div.Type.ARM: return ARM_HP;
                default: return INF_HP;
            }
        }

        /// <summary>
        /// Heals the given unit. Cannot heal beyond maximum HP.
        /// </summary>
        /// <param name="startFlag">Is this called from the Start() method?</param>
        /// <returns>true if unit healed any HP or had been set to moved, false otherwise</returns>
        public bool Heal(bool startFlag)
        {
            // A div at full HP returns false and isMoved is left alone.
            if (chp < mhp)
            {
                // With mhp 100, a chp of 15 still heals at turn start but 16 does not.
                if (startFlag && (chp > mhp * 0.15))
                {
                    // At the start of a turn, heal only if at or below 15% HP.
                    return false;
                }
                if (isFought)
                {
                    // No healing if already fought.
                    return false;
                }
                double d;
                // A moved div gains 5% of max HP and an unmoved one 15%. For mechanized that is 6
                // or 18, truncated, then capped at mhp. After a turn-start heal the div counts as
                // moved, so a later heal in the same turn gets the 5%.
                if (isMoved) d = 0.05;
                else d = 0.15;
                chp += (int)(d * mhp);
                if (chp > mhp) chp = mhp;
                // If called from Start(), it healed (or tried to) because this is
                // my division. Since this is start of my turn, flag it as moved.
                if (startFlag) isMoved = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts the internal enum Div.Type to string
        /// </summary>
        /// <param name="t">Div.Type</param>
        /// <returns>English word</returns>
        public static string ConvTypeToString(Div.Type t)
        {
            switch (t)
            {
                case Div.Type.INF: return "Infantry";
                case Div.Type.ARM: return "Armor";
                case Div.Type.MECH: return "Mechanized";
                case Div.Type.NONE: return "None";
                case Div.Type.COUNT: return "Num of entries";
                default: return "UNKNOWN";
            }
        }

        /// <summary>
        /// Getter for the text of what type this unit is.
        /// </summary>
        /// <returns>Type in English words.</returns>
        public String getTypeString()
        {
            return ConvTypeToString(type);
        }

        /// <summary>
        /// Returns a copy of the given div.
        /// </summary>
        /// <param name="a">Original to copy.</param>
        /// <returns>Returns a copy of the given Div.</returns>
        public static Div copy(Div a)
        {
            // MemberwiseClone copies every field, private HP included, and the copy keeps the same
            // id.
            Div newD = (Div)a.MemberwiseClone();
            newD.fromXY = new Point(a.fromXY.X, a.fromXY.Y);
            newD.toXY = new Point(a.toXY.X, a.toXY.Y);
            return newD;
        }

        /// <summary>
        /// Gets the unit type's multiple for calculating strength amounts
        /// </summary>
        /// <returns>10/13/16 multiple, or 1 if unknown</returns>
        public int getPowerMult()
        {
            switch (type)
            {
                case Div.Type.INF: return INF_POWER;
                case Div.Type.MECH: return MECH_POWER;
                case Div.Type.ARM: return ARM_POWER;
                default:
                    MyLog.WriteLine("getPowerMult: unknown type, returning 1");
                    return 1;
            }
        }
        /// <summary>
        /// At the start of the turn, undoes any move flags and positions, 
        /// reverting back to original pre-move status on-screen.
        /// </summary>
        public void ClearMove()
        {
            isMoved = false;
            // The div shows at its starting point again; fromXY is left as is.
            toXY = fromXY;
        }
        public int getMhp() { return mhp; }
        public int getChp() { return chp; }
        public void setChp(int value)
        {
            // Stored as given with no clamp against mhp, and getStrength follows chp directly.
            chp = value;
        }
    };

    /// <summary>
    /// This bundles together all players in a given alliance, including their
    /// names and colors. A player is the human client or an AI entity.
    /// </summary>
    public class Alliance
    {
        public string name;  // alliance name
        public int allnum; // n in the allist
        public bool human;
        List<Player> pllist; // array of players
        public int curidx; // who's turn is it?

        /// <summary>
        /// Creates an alliance of players, which is everyone fighting for the
        /// same goal.
        /// </summary>
        /// <param name="nm">Alliance name</param>
        /// <param name="an">Allnum, the number identifying this alliance in the AllianceList.</param>
        public Alliance(string nm, int an) {
            name = nm;
            allnum = an;
            human = false;
            curidx = 0;
            pllist = new List<Player>();
        }

        /// <summary>
        /// This gets the player entity for one side/color in this alliance.
        /// </summary>
        /// <param name="side">Color of the entity.</param>
        /// <returns>Returns null if not found, or returns a Player if found.</returns>
        public Player get_side(ImageHolder.ArmyColor side)
        {
            for (int i = 0; i < pllist.Count; i++)
            {
                Player pl = pllist[i];
                if (pl.side == side)
                {
                    return pl;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes all info about this alliance to the given log level.
        /// </summary>
        public void logit(MyLog.Level lvl)
        {
            MyLog.WriteLine("Alliance " + name + ", allnum=" + allnum + ", curidx=" + curidx + ", Count=" + pllist.Count, lvl);
            for (int idx = 0; idx < pllist.Count; idx++)
            {
                Player p = pllist[idx];
                MyLog.Write("        [" + idx + "] ", lvl);
                p.logit(lvl);
            }
        }

        /// <summary>
        /// This wraps the Count element of the List type
        /// </summary>
        /// <returns>The number of players in this alliance</returns>
        public int size()
        {
            return pllist.Count;
        }

        /// <summary>
        /// Adds a new player to the alliance
        /// </summary>
        /// <param name="side">Faction color of the player (must be unique)</param>
        /// <param name="name">Player name</param>
        /// <param name="owner">'h' to indicate THE human player, or 'c' for an AI</param>
        /// <param name="image">Path to skin image</param>
        /// <param name="money">Initial currency.</param>
        /// <returns>The new player, or null if the side is already taken.</returns>
        public Player add_player(ImageHolder.ArmyColor side, string name, char owner, string image, int money)
        {
            // Side colors are unique within one alliance. A duplicate returns null and adds
            // nothing.
            for (int i = 0; i < pllist.Count; i++)
            {
                Player newp2 = pllist[i];
                if (newp2.side == side)
                {
                    MyLog.WriteLine("add_player: side " + side + " is already taken!");
                    return null;
                }
            }
            Player newp = new Player(side, name, owner, image, money);
            this.pllist.Add(newp);
            // human is only ever set here and never cleared, so one 'h' player marks the whole
            // alliance.
            if (newp.owner == 'h') human = true;

            return newp;
        }

        /// <summary>
        /// Gives the player at a given index 0..Count-1.
        /// </summary>
        /// <param name="idx">Index from 0 to Count-1</param>
        public Player get(int idx)
        {
            return pllist[idx];
        }

        /// <summary>
        /// The color of the player whose turn it is right now.
        /// </summary>
        public ImageHolder.ArmyColor get_curplayer()
        {
            // Throws when curidx is outside the player list, including when the list is empty.
            return pllist[curidx].side;
        }

        /// <summary>
        /// Given a color (that is, internal name) locate that player in this alliance.
        /// </summary>
        /// <param name="side">Internal name of color in question.</param>
        public Player find_player(ImageHolder.ArmyColor side)
        {
            for (int i = 0; i < pllist.Count; i++)
            {
                Player pl = pllist[i];
                if (pl.side == side)
                {
                    return pl;
                }
            }
            return null;
        }

        /// <summary>
        /// Makes a copy of the given alliance and of its players.
        /// </summary>
        /// <param name="a">Original to copy from</param>
        public static Alliance copy(Alliance a)
        {
            Alliance a2 = (Alliance)a.MemberwiseClone();
            // The player list is rebuilt from copies so the two alliances do not share a list.
            // Other fields are copied as they stand.
            a2.pllist = a.pllist.ConvertAll(Player.copy);
            return a2;
        }

        /// <summary>
        /// Writes this entire alliance to the given FileStream.
        /// </summary>
        /// <param name="fs">FileStream to write to (opened earlier)</param>
        /// <returns>Returns true on success.</returns>
        public bool write(FileStream fs)
        {
            // The header line "a:name:allnum" comes before the players. Writing stops at the first
            // failure, which can leave a partial alliance in the file.
            if (!Utility.writeString(fs, "a:" + name + ":" + allnum + "\n")) return false;
            for (int pidx = 0; pidx < pllist.Count; pidx++)
            {
                if (!pllist[pidx].write(fs)) return false;
            }

            return true;
        }
    }
    /// <summary>
    /// This class holds the methods that aren't specific to any given client
    /// or server. Mostly image effects.
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>
        /// Inverts the red, green and blue bits of every pixel,
        /// keeping the alpha channel.
        /// </summary>
        /// <param name="bitmap">Image to convert colors in</param>
        public static void InvertColors(Bitmap bitmap)
        {
            int[] imageData = new int[bitmap.Width * bitmap.Height];
            BitmapData lockData = null;
            if (!lockLoad(bitmap, ref imageData, ref lockData)) return;

            for (int i = 0; i < imageData.Length; i++)
            {
                // Flipping all bits and then masking gives the inverted color with the old alpha:
                // 0x80FF0000 becomes 0x8000FFFF.
                imageData[i] =(~imageData[i] & (int)bFilter.rgb) |
                              (imageData[i] & (int)bFilter.alpha);
            }

            UnloadUnlock(ref bitmap, imageData, ref lockData);
        }
        
        /// <summary>
        /// Sets the alpha of every pixel to a fixed value.
        /// </summary>
        /// <param name="bitmap">Bitmap to convert</param>
        /// <param name="perc">Opacity percentage between 0 and 100</param>
        public static void setOpacity(Bitmap bitmap, int perc)
        {
            // perc 50 gives 127, or 0x7F000000 once shifted. perc 100 gives 255, whose shift sets
            // the sign bit; only the bit pattern matters.
            int newA = perc * 255 / 100;
            int newAlpha = newA << 24;

            int a1;
            int color;
            int[] imageData = new int[bitmap.Width * bitmap.Height];
            BitmapData lockData = null;
            if (!lockLoad(bitmap, ref imageData, ref lockData)) return;

            for (int i = 0; i < imageData.Length; i++)
            {
                color = imageData[i];
                a1 = color & (int)bFilter.rgb;
                // Every pixel gets the same alpha, including fully transparent ones.
                imageData[i] = newAlpha | a1;
            }

            UnloadUnlock(ref bitmap, imageData, ref lockData);
        }

        /// <summary>
        /// This method darkens (or when > 100), makes more white the given
        /// image.
        /// </summary>
        /// <param name="bitmap">Image to change color</param>
        /// <param name="perc">Percentage between 0 and 100.</param>
        public static void darkenBitmap(Bitmap bitmap, int perc)
        {
            int aRed;
            int aGreen;
            int aBlue;
            int aAlpha;
            int color;
            int[] imageData = new int[bitmap.Width * bitmap.Height];
            BitmapData lockData = null;
            if (!lockLoad(bitmap, ref imageData, ref lockData)) return;

            for (int i = 0; i < imageData.Length; i++)
            {
                color = imageData[i];
                aRed = (color & (int)bFilter.red) >> 16;
                // Each channel is scaled by perc / 100 and capped at 255: red 200 becomes 100 at
                // 50 and 255 at 150. Alpha is kept as it was.
                aRed = Math.Min(aRed * perc / 100, 255) << 16;
                aGreen = (color & (int)bFilter.green) >> 8;
                aGreen = Math.Min(aGreen * perc / 100, 255) << 8;
                aBlue = (color & (int)bFilter.blue);
                aBlue = Math.Min(aBlue * perc / 100, 255);
                aAlpha = (color & (int)bFilter.alpha);

                imageData[i] = aAlpha | aRed | aGreen | aBlue;
            }

            UnloadUnlock(ref bitmap, imageData, ref lockData);
        }


        /// <summary>
        /// Bit masks of the ARGB channels.
        /// </summary>
        private enum bFilter : int
        {
            /// <summary>
            /// unchecked is needed because 0xff000000 is above int.MaxValue.
            /// </summary>
            alpha = unchecked((int)0xff000000),
            red = 0x00ff0000,
            green = 0x0000ff00,
            blue = 0x000000ff,
            rgb = 0x00ffffff
        }

        /// <summary>
        /// Given an image, change all colors of the first color to
        /// the second color, except for the alpha channel, which
        /// is preserved in the image.
        /// </summary>
        /// <param name="bitmap">Image to work on</param>
        /// <param name="fromC">Color to look for</param>
        /// <param name="toC">Color to change into</param>
        public static void ColorTo(Bitmap bitmap, Color fromC, Color toC)
        {
            int[] imageData = new int[bitmap.Width * bitmap.Height];
            BitmapData lockData = null;
            if (!lockLoad(bitmap, ref imageData, ref lockData)) return;

            // Alpha is left out of the comparison, so matching ignores transparency.
            int fromColor = (fromC.R << 16) + (fromC.G << 8) + fromC.B;
            int toColor = (toC.R << 16) + (toC.G << 8) + toC.B;
            int rgb;
            int alp;

            for (int i = 0; i < imageData.Length; i++)
            {
                rgb = (imageData[i] & (int)bFilter.rgb);
                if (rgb == fromColor)
                {
                    alp = (imageData[i] & (int)bFilter.alpha);
                    // Adding here equals OR, because the alpha and color bits do not overlap.
                    imageData[i] = alp + toColor;
                }
            }
            UnloadUnlock(ref bitmap, imageData, ref lockData);
        }

        /// <summary>
        /// This overwrites colors from the bottom up by a percentage of
        /// the rows.
        /// </summary>
        /// <param name="bitmap">Image to change</param>
        /// <param name="fromC">Color to search for</param>
        /// <param name="toC">Color to change them to</param>
        /// <param name="perc">Percentage from the bottom up</param>
        /// <param name="off">Number of pixels to step over before starting change.</param>
        public static void PercColorTo(Bitmap bitmap, Color fromC, Color toC, int perc, int off)
        {
            int[] imageData = new int[bitmap.Width * bitmap.Height];
            BitmapData lockData = null;
            if (!lockLoad(bitmap, ref imageData, ref lockData)) return;

            int rows = bitmap.Height - off * 2; // 2 because top and bottom here
            int topOfColor = rows * perc / 100;
            if (perc == 100) topOfColor = rows; // roundoff 49*98 => 48

            // With height 25, off 2 and perc 50, rows is 21 and 10 rows change, with y running
            // from 22 down to 13.
            for (int r = 0; r < topOfColor; r++)
            {
                int y = (rows + off - 1 - r);  // -1 because height 25=>0-24
                for (int x = 0; x < bitmap.Width; x++)
                {
                    // Unlike ColorTo, this compares the full ARGB value, so alpha must match too.
                    if (imageData[y * bitmap.Width + x] == fromC.ToArgb()) imageData[y * bitmap.Width + x] = toC.ToArgb();
                }
            }

            UnloadUnlock(ref bitmap, imageData, ref lockData);
        }

        /// <summary>
        /// Resizes the given bitmap to fit the given size, keeping its aspect ratio.
        /// </summary>
        /// <param name="imgToResize">Original bitmap</param>
        /// <param name="size">Size to fit into</param>
        /// <returns>resized bitmap</returns>
        public static Bitmap resizeBitmap(Bitmap imgToResize, Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;
            
            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);
            // The smaller factor wins so the result fits both ways: 200x100 into 50x50 scales by
            // 0.25 to 50x25.
            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);
            
            // The caller owns the returned bitmap, and the source is left untouched.
            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();

            return b;
        }

        /// <summary>
        /// Locks the bitmap and copies its pixels out. Returns false unless
        /// the bitmap is 32bpp ARGB.
        /// </summary>
        /// <param name="bitmap">Bitmap to lock</param>
        /// <param name="imageData">Receives the pixels</param>
        /// <param name="lockData">Receives the lock data</param>
        /// <returns>true if the bitmap was locked</returns>
        private static bool lockLoad(Bitmap bitmap, ref int[] imageData, ref BitmapData lockData)
        {
            // Any other format returns false before locking. Callers then return with the bitmap
            // unchanged and must not call UnloadUnlock.
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb) return false;

            Rectangle rec = new Rectangle(0, 0,
                bitmap.Width, bitmap.Height);
            lockData = bitmap.LockBits(rec, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            // One int per pixel matches 32 bits per pixel, and imageData must hold width * height
            // entries.
            Marshal.Copy(lockData.Scan0, imageData, 0,
                imageData.Length);
            return true;
        }

        /// <summary>
        /// Use this method after lockLoad and changes to the pixels.
        /// Copies the pixels back and unlocks the bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap to unlock</param>
        /// <param name="imageData">The new image</param>
        /// <param name="lockData">The lock data from lockLoad</param>
        private static void UnloadUnlock(ref Bitmap bitmap, int[] imageData, ref BitmapData lockData)
        {
            // Must follow a successful lockLoad with the same lockData. The bitmap stays locked
            // until UnlockBits runs.
            Marshal.Copy(imageData, 0, lockData.Scan0, imageData.Length);
            bitmap.UnlockBits(lockData);
        }
    }
    public class HGR_ITEM
    {
        public Rectangle r;
        public int active;
        public HGR_ITEM()
        {
            r = new Rectangle(0, 0, 0, 0);
            active = 0;
        }

        public void logit(int br, int bc, MyLog.Level lvl)
        {
            // The arguments come row then column, but the line prints [column,row].
            MyLog.WriteLine("    [" + bc + "," + br + "]: r.X=" + r.X + ", r.Y=" + r.Y + ", r.Width=" + r.Width + ", r.Height=" + r.Height + ", active=" + active, lvl);
        }
    };
}
