using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BattleMeister
{
    public class UnitList
    {
        private List<Army> armylist;

        public UnitList()
        {
            MyLog.WriteLine("AllianceList: constructor called");
            armylist = new List<Army>();
        }

        //  This function will return null (same as "ok") if everything works.
        //  It will keep reading from the file until we see the
        //  ENDUNIT line.  Note that when we call this, we have 
        //  to check the return value, and pass it onto the
        //  Project class, which has to also return the same string.
        public string readUnit(System.IO.FileStream fs)
        {
            string line;

            // Expects "UNIT", then armies until Army.read returns non-null. Returns null on
            // success, otherwise "EOF", "MISSUNIT" or Army.read's own string.
            if ((line = Utility.readRealLine(fs)) == null)
            {
                MyLog.WriteLine("readUnit: Unexpected EOF!");
                return "EOF";
            }
            if (line.CompareTo("UNIT") != 0)
            {
                MyLog.WriteLine("readUnit: Missing UNIT label! line='" + line + "'");
                return "MISSUNIT";
            }
            MyLog.WriteLine("readUnit:1: got UNIT line okay");
            for(;;)
            {
                // Each army is added only if its read returned null. Armies read before an error
                // stay in armylist.
                Army temparm = new Army();
                line = temparm.read(fs);
                if (line == null)
                    armylist.Add(temparm);
                else
                {
                    // "ENDUNIT" coming back from Army.read is the only clean way out of the loop.
                    if (line.CompareTo("ENDUNIT") == 0)
                        return null;    //  Means ok
                    return line;
                }
            }
        }

        //  Write UNIT, the armies, ENDUNIT
        public string writeUnit(System.IO.FileStream fs)
        {
            // Writes armies from the board, not from armylist. Goes column by column, up to three
            // per square (army1, army2, temp). Always returns null.
            Utility.writeString(fs, "UNIT");
            //  Write every army on the board to the file
            for (int i = 0; i < Utility.board.getWmax(); i++)
            {
                for (int j = 0; j < Utility.board.getHmax(); j++)
                {
                    Square s = Utility.board.getSquare(i,j);
                    if (s == null) continue;
                    Army a = s.getArmy1();
                    if (a != null) a.write(fs);
                    a = s.getArmy2();
                    if (a != null) a.write(fs);
                    a = s.getTempArmy();
                    if (a != null) a.write(fs);
                }
            }
            Utility.writeString(fs, "ENDUNIT");
            return null;
        }

        public void logit(MyLog.Level lvl)
        {
            MyLog.WriteLine("  Unlist.logit: armylist: (Count=" + armylist.Count + ")", lvl);
            for (int i = 0; i < armylist.Count; i++)
            {
                Army u = armylist[i];
                MyLog.Write("    [" + i + "]: ", lvl);
                u.logit(lvl);
            }
            MyLog.WriteLine("  End Unit list", lvl);
        }

        public Army find(int findid)
        {
            // Returns the first army with this id, or null if none matches.
            return armylist.Find(delegate(Army a) { return a.id == findid; });
        }
    }
}
