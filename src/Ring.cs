/**
 * DESCRIPTION:
 *	This file contains methods for the Ring class,
 * 	which holds ring definitions for the hex grid.
 **/

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Drawing;


namespace BattleMeister
{
    /**
     * Ring: This class holds the data for one ring, which is an
     * "outward" sequence of moves over hexes aren the central one.
     * The rings are contructed in a way to ensure full and non-overlapping
     * coverage in a single pass.
     * We use separate ring defs for even and odd columns.
     **/
    public class Ring
    {
        /* data */
        public List<Point> ptlist = null;

        /**
         * constructor
         **/
        public Ring()
        {
            // Starts empty; Read and add append in order, so a point's index is its position in
            // the ring definition.
            ptlist = new List<Point>();
        }

        /**
         * overall count - needed when using Linq Enumerator
         **/
        public int size()
        {
            return this.ptlist.Count();
        }

        /**
         * add an element to the end of this ring
         **/
        public void add(Point u)
        {
            ptlist.Add(u);
        }

        /**
         * get element <idx> from this ring list
         **/
        public Point get(int idx)
        {
            return this.ptlist[idx];
        }

        /**
         * remove element <idx> from this ring list
         **/
        public bool remove(int idx)
        {
            try
            {
                // A bad index makes RemoveAt throw; the exception is caught and reported as false,
                // leaving the list unchanged.
                this.ptlist.RemoveAt(idx);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /**
         * log a trace of this whole ring list, for debugging
         **/
        public void logit()
        {
            MyLog.WriteLine("Ring.Logit: Count=" + this.ptlist.Count);
            for (int i = 0; i < this.ptlist.Count(); i++)
            {
                Point pt = this.ptlist[i];
                MyLog.WriteLine("Ring.Logit:" + String.Format("    [{0}]  x(row)= {1}  ,  y(col)= {2}", i, pt.X, pt.Y));
            }
        }

        /**
         * read and file squares in a ring list for a single ring
         *
         * args = FileStream to read from
         **/
        public int Read(FileStream fs)
        {
            string s;
            Point pt;

            /* read ring def lines, 149 chars or less  */
            while ((s = Utility.readRealLine(fs)) != null)
            {
                /* check for 'ENDRINGI' marker, find it and breakout */
                if (s.CompareTo("ENDRINGI") == 0)
                {
                    // Only the ENDRINGI marker ends a ring with success; every point read before
                    // it stays in ptlist.
                    return 0; /* normal termination */
                }

                /* store the text, continue reading */
                string[] fields = s.Split(new Char[] { ':' });
                int x, y;
                // Each line must be exactly two integers split by one ':', e.g. "1:-1" gives
                // Point(1, -1). Anything else returns -2, and points already added are kept.
                if (fields.Length != 2 || !int.TryParse(fields[0], out x) || !int.TryParse(fields[1], out y)) return -2;
                pt = new Point(x, y);
                this.ptlist.Add(pt);
            }

            // The stream ran out before ENDRINGI.
            return -4; /* abnormal termination */
        }

    }
}
