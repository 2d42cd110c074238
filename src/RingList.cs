/*
 * Holds a list of Ring offset sets and uses them to find an enemy-owned square near a start point
 * on the board. ReadRingFile fills two lists, even and odd, from one file. It calls the private
 * Read twice on the same stream, so the odd block must directly follow the even block.
 * GetClosestEnemy scans rings in list order, adding each offset to the start point. At the first
 * ring that holds any square owned by another side, it passes that ring to PickRandomInRing to
 * choose one of its enemy squares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace BattleMeister
{
    public class RingList
    {
        const string RINGFILE = "ring";
        private List<Ring> rilist = null;
        public RingList()
        {
            MyLog.WriteLine("RingList: constructor called ");
            rilist = new List<Ring>();
        }

        //  Ring 0 is skipped
        public Point GetClosestEnemy(ImageHolder.ArmyColor curSide, Point startPoint)
        {
            // Start at (-1,-1); the same pair is returned when no ring holds an enemy square, so
            // callers test for it.
            int boardx = -1;
            int boardy = -1;

            for (int i = 1; i < rilist.Count; i++)
            {
                Ring r = rilist[i];
                for (int j = 0; j < r.size(); j++)
                {
                    getBoardXY(startPoint, r.get(j), ref boardx, ref boardy);
                    Square s = Utility.board.getSquare(boardx, boardy);
                    if (s == null) continue;
                    // A null square means the offset points off the board; squares of the current
                    // side and unowned (INVALID) squares are not targets.
                    if (s.own == curSide || s.own == ImageHolder.ArmyColor.INVALID) continue;
                    //  Found a square that belongs to enemy
                    return PickRandomInRing(r, startPoint, curSide);
                }
            }
            return new Point(-1, -1);
        }

        public Point PickRandomInRing(Ring r, Point startPoint, ImageHolder.ArmyColor curSide)
        {
            int boardx = -1;
            int boardy = -1;
            // NextDouble is in [0,1), so the product truncates to 0..29 and count is a random
            // target from 1 to 30.
            int count = 1 + (int)(Utility.random.NextDouble() * 30);
            // Enemy squares are counted down in ring order, wrapping around the ring as often as
            // needed; e.g. with 3 enemy squares and count 7, two passes use up 6 and the first
            // enemy square of the third pass is returned.
            while (count > 0)
            {
                int loopcount = count;
                for (int j = 0; j < r.size(); j++)
                {
                    getBoardXY(startPoint, r.get(j), ref boardx, ref boardy);
                    Square s = Utility.board.getSquare(boardx, boardy); //  This MIGHT be 'null'
                    if (s == null) continue;
                    if (s.own == curSide || s.own == ImageHolder.ArmyColor.INVALID) continue;
                    count--;
                    if (count <= 0) return new Point(boardx, boardy);
                }
                // A full pass that lowered count by nothing means the ring has no enemy squares,
                // so the loop stops instead of spinning forever and returns (-1,-1).
                if (loopcount <= count) break;  //  nothing found, so exit
            }
            return new Point(-1, -1);
        }

        public void getBoardXY(Point startPoint, Point offset, ref int x, ref int y)
        {
            x = startPoint.X + offset.X;
            y = startPoint.Y + offset.Y;
        }

        public int Count() { return rilist.Count(); }
        public void Add(Ring u) { rilist.Add(u); }
        public Ring GetItem(int idx) { return rilist[idx]; }
        /// <summary>
        /// List.RemoveAt throws on an out-of-range index; that is turned into a false result here.
        /// </summary>
        public bool RemoveAt(int idx)
        {
            try
            {
                rilist.RemoveAt(idx);
                return true;
            }
            catch (Exception) { return false; }
        }

        public void Logit()
        {
            if (MyLog.getLogOff()) return;

            MyLog.WriteLine("RingList.Logit: Count=" + rilist.Count);
            for (int i = 0; i < rilist.Count(); i++)
            {
                Ring r = rilist[i];
                MyLog.WriteLine("Ring.Logit:" + String.Format("    [{0}]  ptlist.Count= {1}", i, r.ptlist.Count));
                r.logit();
            }
        }

        /****************************************************************
         * 
         *    Routines to read in the RING file.
         * 
         */
        public static int ReadRingFile(ref RingList even, ref RingList odd)
        {
            even = new RingList();
            odd = new RingList();

            //  Open the RING file

            System.IO.FileStream fs;
            // Return codes: -1 when the file can't be opened, the Read status minus 10 for the
            // even block and minus 20 for the odd block; e.g. a bad header in the odd block gives
            // -3 - 20 = -23.
            try
            {
                fs = System.IO.File.OpenRead(RINGFILE);
            }
            catch (Exception e)
            {
                MyLog.WriteLine("ReadRingfile: failed to open file ring");
                MyLog.WriteLine("Exception is: " + e.ToString());
                return -1;
            }

            //  Read the even map

            int status = even.Read(fs);
            if (status != 0)
            {
                fs.Close();
                return status - 10;
            }
            //  Read the odd map
            status = odd.Read(fs);
            if (status != 0)
            {
                fs.Close();
                return status - 20;
            }

            fs.Close();
            return 0;   //  All is well
        }

        /*  STARTRINGL
         *  STARTRINGI = first ring
         *  .
         *  .
         *  ENDRINGI
         *  STARTRINGI = second ring
         *  
         *  
         *  ENDRINGL
         */
        private int Read(System.IO.FileStream fs)
        {
            //  Get the STARTRINGL line
            string line = Utility.readRealLine(fs);
            // Read returns -3 for a missing or wrong header, -10 when a ring does not begin with
            // STARTRINGI, -4 when the file ends before ENDRINGL, and passes on any negative code
            // from Ring.Read.
            if (line == null) return -3;
            if (line.CompareTo("STARTRINGL") != 0) return -3;
            while ((line = Utility.readRealLine(fs)) != null)
            {
                //  Normally exits here
                if (line.CompareTo("ENDRINGL") == 0) return 0;

                //  Handle the STARTRINGI, which should be next
                if (line.CompareTo("STARTRINGI") != 0)
                {
                    return -10;
                }

                Ring r = new Ring();
                // Ring.Read consumes lines up to the end of its ring, so the next line read here
                // must be STARTRINGI or ENDRINGL.
                int status = r.Read(fs);
                if (status < 0) return status;
                // A ring is kept only when Ring.Read gave a non-negative status.
                rilist.Add(r);
            }
            return -4;
        }

    }
}
