using System;
using System.Linq;
using System.Drawing;

namespace BattleMeister
{
    /// <summary>
    /// This class basically holds the entire state of a single unit (the Div)
    /// and its bitmap when on-screen.
    /// </summary>
    public class BattleDiv
    {
        private Div div; // The division that is at this location.
        private bool active; // Should it be checked for clicking?
        private Bitmap bitmap;  // The sized bitmap of the div.
        private Point divLoc;   // The loc it came in as, which isn't shared with Div!

        /// <summary>
        /// Return value of a null/invalid BattleDiv
        /// </summary>
        public BattleDiv()
        {
            div = null;
            active = false;
            bitmap = null;
            divLoc = new Point(-1, -1);
        }
        /// <summary>
        /// Creates a BattleDiv; if it hasn't moved, sets it to full alpha-level.
        /// </summary>
        /// <param name="d">Div to draw in that loc</param>
        /// <param name="x">X pixel coordinate to draw at "from" the left of the screen</param>
        /// <param name="y">Y coordinate to draw at "from" the top of the screen</param>
        /// <param name="fullFlag">true to always draw at full alpha; otherwise moved divs get 50% alpha.</param>
        /// <param name="strongest">Strongest strength of all divs on the map</param>
        public BattleDiv(Div d, int x, int y, bool fullFlag, int strongest)
        {
            // Holds the result of Div.copy(d), not d itself. Battle writes these divs back into
            // its lists with GetDiv().
            div = Div.copy(d);
            active = true;
            // Battle always passes fullFlag true. BuildScreen passes false, so there a moved div
            // is drawn at 50% alpha.
            if (d.isMoved && !fullFlag)
                ImageHolder.getDivBitmap(ref bitmap, div.type, div.own, getSize(strongest), ImageHolder.ArmyAlpha.ALPHA_50);
            else
                ImageHolder.getDivBitmap(ref bitmap, div.type, div.own, getSize(strongest), ImageHolder.ArmyAlpha.ALPHA_100);
            divLoc = new Point(x, y);
        }

        /// <summary>
        /// Fetches the sized bitmap for this BattleDiv with the given alpha.
        /// </summary>
        /// <param name="alp">ALPHA_100 or ALPHA_50 toggle from ImageHolder</param>
        /// <param name="strongest">Strongest strength of all divs on the map</param>
        public void GetDivBitmap(ImageHolder.ArmyAlpha alp, int strongest)
        {
            ImageHolder.getDivBitmap(ref bitmap, div.type, div.own, getSize(strongest), alp);
        }

        /// <summary>
        /// Makes a new shallow copy of the given BattleDiv.
        /// </summary>
        /// <param name="a">Original to copy from</param>
        /// <returns>Copy of the BattleDiv object</returns>
        public static BattleDiv copy(BattleDiv a)
        {
            // Shallow: the copy shares the same div and bitmap objects, so chp changes show in
            // both.
            BattleDiv a2 = (BattleDiv)a.MemberwiseClone();
            return a2;
        }

        /// <summary>
        /// Writes this unit to the log for debugging.
        /// </summary>
        public void logit() {
            MyLog.WriteLine("bdiv.logit: own=" + GetOwner() +
                ", id=" + div.id + ", active=" + active +
                ", bitmap=" + (bitmap==null ? "NULL" : "present") +
                ", loc=" + divLoc.X + "," + divLoc.Y);
        }
        
        /// <summary>
        /// Paints the locally-stored bitmap of this unit and its health bar
        /// onto the map graphics.
        /// </summary>
        /// <param name="mapGraphics">Handle to screen/visual graphics presence</param>
        public void draw(Graphics mapGraphics) {
            if (bitmap == null) return;

            mapGraphics.DrawImage(bitmap, divLoc.X, divLoc.Y);

            // Integer percentage: chp 37 of mhp 80 gives 46. The bar sits below the bitmap at 1.1
            // times its height, so a 40 px bitmap puts it at y + 44.
            ImageHolder.DrawHealth(mapGraphics, this.GetChp() * 100 / this.GetMhp(),
                                   new Point(divLoc.X, divLoc.Y + (int)(bitmap.Height * 1.1)),
                                   bitmap.Width);
        }

        /// <summary>
        /// Tells if the bitmap area of the unit includes the
        /// given point. Used when clicking to see what was just clicked on.
        /// </summary>
        /// <param name="p">The point that was just clicked on.</param>
        /// <returns>Returns true if it is (likely) this unit that was just clicked on.</returns>
        public bool LocInUnit(Point p)
        {
            Rectangle r = new Rectangle(divLoc.X, divLoc.Y, bitmap.Width, bitmap.Height);
            return Utility.PointInRect(p, r);
        }

        /// <summary>
        /// Fetches the total strength of this unit (chp multiplied by type).
        /// This is shorthand to avoid other objects calling GetDiv() method.
        /// </summary>
        /// <returns>The total strength, after factoring in unit type strength as well.</returns>
        public int getStrength()
        {
            return div.getStrength();
        }

        /// <summary>
        /// Calculates the damage this unit does, from its current HP, its
        /// type's power multiple and a random part.
        /// </summary>
        /// <param name="target">Unit being attacked</param>
        /// <returns>Damage amount</returns>
        public int calcDamage(BattleDiv target)
        {
            // Damage is (int)(0.2 * (chp + 20) * powerMult / 10) plus 0.3 times a random number in
            // [0, chp). Example: chp 80, powerMult 15 gives 30 plus 0 to 23, so 30 to 53 damage.
            // Random.Next(0) returns 0, so a unit at chp 0 deals only the fixed part.
            int r = GetChp();
            double t = div.getPowerMult() / 10.0;
            int e = (int)(0.20 * (r + 20) * t);
            return (int)(e + 0.30 * Utility.random.Next(this.GetChp()));
        }

        /// <summary>
        /// Picks the size class based on strength relative to the strongest unit.
        /// </summary>
        /// <param name="strongest">Strongest strength of all divs on the map</param>
        /// <returns>Size class of this unit.</returns>
        public ImageHolder.ArmySize getSize(int strongest)
        {
            return div.getSize(strongest);
        }

        /// <summary>
        /// The color of the division, which is its team.
        /// </summary>
        public ImageHolder.ArmyColor GetOwner()
        {
            return div.own;
        }

        /// <summary>
        /// The sequential ID of the division.
        /// </summary>
        public int GetId()
        {
            return div.id;
        }

        /// <summary>
        /// Returns the division held by this BattleDiv.
        /// </summary>
        /// <returns>Division</returns>
        public Div GetDiv()
        {
            return div;
        }

        /// <summary>
        /// Basically a wrapper to get the type.
        /// </summary>
        /// <returns>Type of unit, based on bitmap drawn and powers used.</returns>
        public Div.Type GetDivType()
        {
            return div.type;
        }

        /// <summary>
        /// Whether this unit should be checked for clicking.
        /// </summary>
        public bool GetActive()
        {
            return active;
        }

        /// <summary>
        /// See GetActive()
        /// </summary>
        /// <param name="value">New active state</param>
        public void SetActive(bool value)
        {
            active = value;
        }

        /// <summary>
        /// The pixel location this unit is drawn at.
        /// </summary>
        /// <returns>Point on screen</returns>
        public Point GetLoc()
        {
            return divLoc;
        }

        /// <summary>
        /// Current HP, not to be confused with maximum HP.
        /// </summary>
        /// <returns>Current number between 0 and mhp.</returns>
        public int GetChp()
        {
            return div.getChp();
        }

        /// <summary>
        /// When combat occurs, this updates the current HP of the unit.
        /// </summary>
        /// <param name="value">0..mhp as the number being set.</param>
        public void SetChp(int value)
        {
            div.setChp(value);
        }

        /// <summary>
        /// Returns maximum HP of this unit.
        /// </summary>
        public int GetMhp()
        {
            return div.getMhp();
        }
    }
}
