/**
 * DESCRIPTION:
 *	This file contains methods for the HGrid class.
 *  It provides an even or odd horizontal-style hex grid,
 *  used for strategy map and army movement hit detection.
 *  Map squares are NOT hexes, but are rectangles.
 **/

using System;
using System.Linq;

using System.Drawing;


namespace BattleMeister
{
    /**
     * HGrid: the overall hex grid, whcih is comprised of HGR_ITEM's
     **/
    public class HGrid
    {
        /* data structure */
        public const int HGRIDRMAX = 60;
        public const int HGRIDCMAX = 60;
        /// <summary>
        /// Indexed as [column, row]; hwhere and hpixel take the column first as well.
        /// </summary>
        public HGR_ITEM[,] grid;
        private int dmax;                   /* number of "Down" grid items */
        private int omax;                   /* number of "Over" grid items */
        private int startx;                 /* initial x value for first rectangle */
        private int starty;                 /* initial y value for first rectangle */
        private int nrow;                   /* actual number of rows (row is same as 'r' and dmax) */
        private int ncol;                   /* acutal number of columns (column is same as 'o' and omax) */

        /**
         * constructor
         **/
        public HGrid(int startx, int starty, int ncol, int nrow,
                int sqWid, int sqHgt, int odd)
        {
            /* initialize the start position */
            if (startx < 0) this.startx = 0; else this.startx = startx;
            if (starty < 0) this.starty = 0; else this.starty = starty;

            /* compute grid maximums, checking extent limits */
            if (nrow >= HGRIDRMAX) this.nrow = HGRIDRMAX; else if (nrow > 1) this.nrow = nrow; else this.nrow = 1;
            if (ncol >= HGRIDCMAX) this.ncol = HGRIDCMAX; else if (ncol > 1) this.ncol = ncol; else this.ncol = 1;

            /* create grid and initialize the sub-items */
            MyLog.WriteLine("HGrid:1: nrow=" + nrow + ", ncol=" + ncol);
            // Always the full 60 by 60, so any index from 0 to 59 is in range whatever the active
            // extent.
            this.grid = new HGR_ITEM[HGRIDRMAX, HGRIDCMAX]; /* note this is REALLY big!! */
            this.dmax = this.nrow;
            this.omax = this.ncol;

            int x, y, xx, yy;
            int r, c;
            /* look, all squares here have the same size, opening top or left.
             * Contrast this with the hex map, where the alternate column heights differ,
             * with a corresponding complex hit detection algorithm.
             * In this case, odd columns have odd and even have even. */

            /* first, allocate all of the rect holders for running map */
            for (r = 0; r < HGRIDRMAX; r++)
            {
                // Every slot gets an item, including those outside the active extent, so later
                // lookups never meet a null.
                for (c = 0; c < HGRIDCMAX; c++)
                    this.grid[c, r] = new HGR_ITEM();
            }

            /* The first hex location is at startx, starty */
            x = this.startx;
            y = this.starty;

            /* Save some local defaults for leftmost rect in a grid row */
            xx = x;
            yy = y;

            /* run across the horizontal extent (ncol) */
            for (c = 0; c < this.ncol; c++)
            {
                /* calculate this one */
                x = xx + sqWid * c;

                /* run across the vertical extent (rows) */
                for (r = 0; r < this.nrow; r++)
                {
                    /* calculate */
                    if ((c + odd) % 2 == 0)
                    {
                        y = yy + sqHgt * r;
                    }
                    else
                    {
                        y = yy + sqHgt * r + sqHgt / 2;
                    }

                    /* set the corrent rectangle coords */
                    HGR_ITEM cur = this.grid[c, r];     
                    cur.r.Y = y;
                    cur.r.Height = sqHgt;
                    cur.r.X = x;
                    cur.r.Width = sqWid;
                    // Only cells inside the clamped nrow by ncol extent are set and marked active.
                    cur.active = 1;
                }
            }

            /* log the results */
            logit(MyLog.Level.MODERATE);
        }

        /**
         * log a trace of this whole h-grid, for debugging
         **/
        public void logit(MyLog.Level lvl)
        {
            int d;
            int o;

            MyLog.WriteLine(
                "\r\nHGrid: dmax=" + dmax + ", omax=" + omax + ", startx=" + startx + ", starty=" + starty,
                lvl);
            MyLog.WriteLine(
                "nrow=" + nrow + ", ncol=" + ncol,
                lvl);

            // Walks only the active extent, column by column; each item is given (row, column) in
            // that order.
            for (o = 0; o < ncol; o++)
            {
                for (d = 0; d < nrow; d++)
                {
                    /* logit this one */
                    grid[o, d].logit(d, o, lvl);
                }
            }
        }

        /**
         * get which of the active rectanges contains (x, y)
         * 
         * return the grid position as a {x, y} point
         **/
        public Point hwhere(int x, int y)
        {
            // The result's X is the column and Y is the row; an X of -999 means the point lies in
            // no active square.
            int o, d;
            Point pt = new Point(x, y);

            // Searches only the active extent, column by column, and returns the first match.
            // Rectangle.Contains includes the left and top edges but not the right and bottom, so
            // a point on a shared edge belongs to the right or lower square.
            for (o = 0; o < omax; o++)
            {
                for (d = 0; d < dmax; d++)
                {
                    /* get the rect for this grid coordinate */
                    Rectangle r = grid[o, d].r;

                    /* contains this point? */
                    if (r.Contains(pt))
                        return new Point(o, d);
                }
            }

            /* if we get here, not in grid - return bad mouse position! */
            return new Point(-999, 0);
        }

        /**
         * get upper left coords for rect r,c.
         * 
         * NOte: the center of the rect (x+wid/2, y+hgt/2) is the hex xy coord, used for general "center of hex" operations.
         **/
        public Rectangle hpixel(int col, int row)
        {
            // Rectangle is a value type, so the caller gets its own copy and cannot change the
            // grid through it. An index above 59 throws IndexOutOfRangeException.
            return new Rectangle(grid[col, row].r.X, grid[col, row].r.Y,
                grid[col, row].r.Width, grid[col, row].r.Height);
        }
    }
}
