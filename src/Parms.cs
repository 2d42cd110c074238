using System;
using System.Linq;
using System.IO;
using System.Xml.Schema;

namespace BattleMeister
{
    /// <summary>
    /// This class holds the game parameters: level, map size and
    /// the starting and ending turn.
    /// </summary>
    public class Parms
    {
        /// <summary>
        /// Difficulty level letter.
        /// </summary>
        public char lvl;
        /// <summary>
        /// Width of the map.
        /// </summary>
        private int wmax;
        /// <summary>
        /// Height of the map.
        /// </summary>
        private int hmax;
        /// <summary>
        /// Starting turn number.
        /// </summary>
        public int sturn;
        /// <summary>
        /// Ending turn number.
        /// </summary>
        public int eturn;

        /// <summary>
        /// Sets all game parms fields to uninitialized state.
        /// </summary>
        public void reset()
        {
            lvl = 'm';
            wmax = 0;
            hmax = 0;
            sturn = 0;
            eturn = 0;
        }

        /// <summary>
        /// Reads these parms (as part of a whole game) from the given
        /// FileStream object handle.
        /// </summary>
        /// <param name="fs1">FileStream of the game file.</param>
        /// <returns>0 for good, negative if missing/bad lines.</returns>
        public int readParms(FileStream fs1)
        {
            string buf1;

            if ((buf1 = Utility.readRealLine(fs1)) == null)
            {
                MyLog.WriteLine("readParms: Unexpected EOF!");
                return (-3);
            }
            if (buf1.CompareTo("PARMS") != 0)
            {
                MyLog.WriteLine("readParms: Missing parms label!");
                return (-3);
            }
            MyLog.WriteLine("readParms:1: got PARMS line okay", MyLog.Level.MODERATE);

            if ((buf1 = Utility.readRealLine(fs1)) == null)
            {
                MyLog.WriteLine("readParms: Missing parms data line!");
                return (-4);
            }
            // lvl:wmax:hmax:sturn:eturn
            string[] sarr = buf1.Split(':');
            int sarrlen = sarr.Length;
            MyLog.WriteLine("readParms:2: PARMS line1 parse rc=" + sarrlen + ", sarr[0]='" + sarr[0] + "'", MyLog.Level.MODERATE);
            // Exactly five fields are needed; a trailing colon makes six and returns -2.
            if (sarrlen != 5)
            { 
                MyLog.WriteLine("readParms: Wrong num of parm fields: " + sarrlen);
                return (-2);
            }
            // Only the first character of the level field is kept, so extra characters are
            // dropped; an empty field throws IndexOutOfRangeException instead of returning an
            // error code.
            lvl = sarr[0][0];
            // Convert.ToInt32 throws FormatException or OverflowException on a bad number, and
            // nothing here catches it, so the negative return codes cover only missing lines,
            // labels and field count.
            wmax = Convert.ToInt32(sarr[1]);
            hmax = Convert.ToInt32(sarr[2]);
            sturn = Convert.ToInt32(sarr[3]);
            eturn = Convert.ToInt32(sarr[4]);

            if ((buf1 = Utility.readRealLine(fs1)) == null)
            {
                MyLog.WriteLine("readParms: Missing ENDPARMS line!");
                return (-4);
            }
            if (buf1.CompareTo("ENDPARMS") != 0)
            {
                MyLog.WriteLine("readParms: Didn't get ENDPARMS marker!");
                return (-5);
            }
            return (0);
        }

        /// <summary>
        /// Writes the parms to a game file.
        /// </summary>
        /// <param name="fs1">FileStream from the game file just-opened</param>
        /// <returns>0 for success</returns>
        public int writeParms(FileStream fs1)
        {
            Utility.writeString(fs1, String.Format("PARMS\n"));
            // readParms takes the first line after PARMS as data, so reading this file back
            // depends on readRealLine not returning this line.
            Utility.writeString(fs1, String.Format("# lvl:wmax:hmax:sturn:eturn\n"));
            // The field order must match the Split in readParms, e.g. "m:40:30:1:99".
            Utility.writeString(fs1, "" + lvl + ":" + wmax + ":" + hmax + ":" + sturn + ":" + eturn + "\n");
            Utility.writeString(fs1, String.Format("ENDPARMS\n"));
            return (0);
        }

        /// <summary>
        /// Writes the parms to the log.
        /// </summary>
        /// <param name="lvl">Log level</param>
        public void logit(MyLog.Level lvl)
        {
            // this.lvl is needed because the log level parameter hides the field.
            MyLog.WriteLine("    Parms.logit: lvl='" + this.lvl + "', wmax=" + wmax + ", hmax=" + hmax + ", sturn=" + sturn + ", eturn=" + eturn + "\r\n", lvl);
        }

        /// <summary>
        /// Returns a shallow copy of this class.
        /// </summary>
        /// <param name="a">Original to make new copy of</param>
        public static Parms copy(Parms a)
        {
            // All fields are char or int, so the copy shares nothing with the original.
            Parms a2 = (Parms)a.MemberwiseClone();
            return a2;
        }

        /// <summary>
        /// See hmax
        /// </summary>
        public int getHmax() { return hmax; }

        /// <summary>
        /// See wmax
        /// </summary>
        public int getWmax() { return wmax; }
    }
}
