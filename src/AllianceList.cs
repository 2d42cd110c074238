using System.Collections.Generic;

namespace BattleMeister
{
    /// <summary>
    /// This holds all alliances in the game.
    /// </summary>
    public class AllianceList
    {
        /// <summary>
        /// Kept in insertion order; curidx and get() index into this list.
        /// </summary>
        private List<Alliance> allist;

        /// <summary>
        /// Index into allist used by get_curalliance; it starts at 0 and must stay below size()
        /// whenever that is called.
        /// </summary>
        public int curidx;

        /// <summary>
        /// Creates an empty alliance list.
        /// </summary>
        public AllianceList()
        {
            curidx = 0;
            MyLog.WriteLine("AllianceList: constructor called", MyLog.Level.MODERATE);
            allist = new List<Alliance>();
        }

        /// <summary>
        /// Adds a new empty alliance with the given name and number.
        /// </summary>
        /// <returns>New Alliance, or null if the allnum is already in use.</returns>
        public Alliance add(string name, int allnum)
        {
            Alliance a;
            // A duplicate allnum is refused, so find_allnum and find each match at most one
            // alliance.
            if ((a = find_allnum(allnum)) != null)
            {
                MyLog.WriteLine("Alliance:add: allnum " + allnum + " is already in use!");
                return null;
            }
            if ((a = new Alliance(name, allnum)) == null) return null;

            this.allist.Add(a);
            return a;
        }

        /// <summary>
        /// Dumps the entire structure and its contents to the log file.
        /// </summary>
        /// <param name="lvl">Log level</param>
        public void logit(MyLog.Level lvl)
        {
            // Returns before any strings are built when the log is closed.
            if (!MyLog.getLogOpen()) return;
            MyLog.WriteLine("    AllianceList: curidx=" + curidx +
                ", size()=" + allist.Count + ". Contents:", lvl);
            for (int idx = 0; idx < allist.Count; idx++)
            {
                Alliance a = allist[idx];
                MyLog.Write("    [" + idx + "] ", lvl);
                a.logit(lvl);
            }
            MyLog.WriteLine("    End of AllianceList\r\n", lvl);
        }

        /// <summary>
        /// Finds the alliance with the given allnum.
        /// </summary>
        /// <param name="an">Alliance number</param>
        /// <returns>The alliance, or null if not found.</returns>
        public Alliance find_allnum(int an)
        {
            for (int i = 0; i < allist.Count; i++)
            {
                Alliance a = allist[i];
                if (a.allnum == an) return a;
            }
            return null;
        }

        /// <summary>
        /// Fetches the alliance that has the player of this color.
        /// </summary>
        /// <param name="side">Color of the player</param>
        /// <returns>The alliance, or null if not found.</returns>
        public Alliance get_side(ImageHolder.ArmyColor side)
        {
            // Checks alliances in list order and returns the first one whose get_side finds a
            // player of that color.
            for (int i = 0; i < allist.Count; i++)
            {
                Alliance a = allist[i];
                Player p1;
                if ((p1 = a.get_side(side)) != null)
                    return a;
            }
            return null;
        }

        /// <summary>
        /// Returns a player with that ArmyColor if it exists at this time.
        /// </summary>
        /// <param name="side">ArmyColor that must be unique across alliances</param>
        /// <returns>null if not found, player if found.</returns>
        public Player get_player(ImageHolder.ArmyColor side)
        {
            for (int i = 0; i < allist.Count; i++)
            {
                Alliance a = allist[i];
                Player p1;
                if ((p1 = a.get_side(side)) != null)
                    return p1;
            }
            return null;
        }

        public int size()
        {
            return allist.Count;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when idx is outside 0..size()-1.
        /// </summary>
        public Alliance get(int idx)
        {
            return allist[idx];
        }

        public Alliance get_curalliance()
        {
            // Throws on an empty list, because curidx starts at 0.
            return allist[curidx];
        }

        public Alliance find(int findnum)
        {
            // Same match as find_allnum; List.Find gives null when none matches.
            return allist.Find(a => a.allnum == findnum);
        }

        /// <summary>
        /// Makes a copy of the given list and of its alliances.
        /// </summary>
        /// <param name="a">Original to copy from</param>
        public static AllianceList copy(AllianceList a)
        {
            // MemberwiseClone carries curidx over, and allist is then replaced so the copy does
            // not share the List with the original.
            AllianceList a2 = (AllianceList)a.MemberwiseClone();
            // Each element is passed through Alliance.copy rather than shared by reference.
            a2.allist = a.allist.ConvertAll(Alliance.copy);
            return a2;
        }

    }
}
