////////////////////////////////////////////////////////////
// Button class.

using System;
using System.Drawing;

namespace BattleMeister
{
    public class MyButton
    {
        private Rectangle box;
        private int textX;
        private int textY;
        private string text;
        private Font msgsFont;
        private Brush boxcolor;
        /// <summary>
        /// The brush used for the text right now: either textcolor or altcolor, switched by
        /// MouseOver and SetDefaultTextColor.
        /// </summary>
        private Brush curtextcolor;
        private Brush textcolor;
        private Brush altcolor;
        private StringFormat hdFormat;

        // Constructor (kind of). Argument - box info
        public MyButton(Rectangle r, Font ft,
            string tx, Brush backc, Brush textc, Brush altc)
        {
            text = tx;
            msgsFont = ft;
            boxcolor = backc;
            textcolor = textc;
            altcolor = altc;
            curtextcolor = textc;

            hdFormat = new StringFormat();
            hdFormat.Alignment = StringAlignment.Center;
            hdFormat.LineAlignment = StringAlignment.Center;
            box = new Rectangle(r.X, r.Y, r.Width, r.Height);
        }

        // draw a button and backing text
        public void drawButton(Graphics dbg)
        {
            dbg.FillRectangle(boxcolor, box);
            dbg.DrawRectangle(Pens.Black, box);
            // The text is centred both ways inside the box through hdFormat.
            dbg.DrawString(text, msgsFont, curtextcolor, (RectangleF)box, hdFormat);
        }

        // check whether a point is inside the button
        public bool isInButton(int x, int y)
        {
            // Rectangle.Contains counts the left and top edges as inside and the right and bottom
            // edges as outside.
            return (box.Contains(x, y));
        }

        // default text color back
        public void SetDefaultTextColor()
        {
            curtextcolor = textcolor;
        }

        // mouse move event return true if alt color changes
        public bool MouseOver(int x, int y)
        {
            Brush newcolor;

            if (isInButton(x, y))
                newcolor = altcolor;
            else
                newcolor = textcolor;
            // Brushes are compared as object references, so true comes back only when the pointer
            // crosses the button edge, and callers can redraw just then.
            if (newcolor != curtextcolor) {
                curtextcolor = newcolor;
                return true;
            } else
                return false;
        } 

    }
}
