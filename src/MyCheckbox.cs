////////////////////////////////////////////////////////////
// Checkbox class.

using System;
using System.Drawing;

namespace BattleMeister
{
    /// <summary>
    /// Checkbox drawn as a fixed 20x20 box with its label to the right. The label brush switches
    /// between textcolor and altcolor while the pointer is over the box.
    /// </summary>
    public class MyCheckbox
    {
        private Rectangle box;
        private int textX;
        private int textY;
        private string text;
        private int xc;
        private int yc;
        private Font msgsFont;
        private Brush boxcolor;
        private Brush curtextcolor;
        private Brush textcolor;
        private Brush altcolor;
        private StringFormat hdFormat;
        private bool isChecked;

        // Constructor (kind of). Argument - box info
        public MyCheckbox(int xCoord, int yCoord, Font ft,
            string tx, Brush backc, Brush textc, Brush altc, bool chk)
        {
            text = tx;
            xc = xCoord;
            yc = yCoord;
            msgsFont = ft;
            boxcolor = backc;
            textcolor = textc;
            altcolor = altc;
            curtextcolor = textc;
            isChecked = chk;

            hdFormat = new StringFormat();
            hdFormat.Alignment = StringAlignment.Center;
            hdFormat.LineAlignment = StringAlignment.Center;
            box = new Rectangle(xc, yc, 20, 20);
            // figure out text location
            int fonthei = (int)ft.GetHeight();
            // figure out the y value so that the top line of the text goes here
            int newy = box.Y - ((fonthei - box.Height) / 2);
            // 20 px box plus a 5 px gap before the label.
            textX = box.X + 25; // right of the box
            textY = newy;
        }

        // draw a checkbox and its text
        public void drawCheckbox(Graphics dbg)
        {
            dbg.FillRectangle(boxcolor, box);
            dbg.DrawRectangle(Pens.Black, box);
            if (isChecked) {
                // The two corner-to-corner diagonals draw an X across the box.
                dbg.DrawLine(Pens.Black, box.X, box.Y, (box.X + box.Width), (box.Y + box.Height));
                dbg.DrawLine(Pens.Black, box.X, (box.Y + box.Height), (box.X + box.Width), box.Y);
            }
            dbg.DrawString(text, msgsFont, curtextcolor, textX, textY);
        }

        // check whether a point is inside the box
        public bool isInCheckbox(int x, int y)
        {
            return (box.Contains(x, y));
        }

        // return box's current status
        public bool isBoxChecked()
        {
            return (isChecked);
        }

        // set box's current status
        public void setChecked(bool val)
        {
            isChecked = val;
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

            if (isInCheckbox(x, y))
                newcolor = altcolor;
            else
                newcolor = textcolor;
            // Brushes are compared by reference. This returns true only when the hover state
            // flips, so repeated moves on the same side return false.
            if (newcolor != curtextcolor) {
                curtextcolor = newcolor;
                return true;
            } else
                return false;
        } 

        // get left x of the box
        public int getX()
        {
            return box.X;
        }
        // set left x of the box
        public void setX(int x)
        {
            box.X = x;
        }
        // get top y of the box
        public int getY()
        {
            return box.Y;
        }
        // set top y of the box
        public void setY(int y)
        {
            box.Y = y;
        }

        public string getText()
        {
            return text;
        }

        // change the text to a different string
        public void setText(string s)
        {
            text = s;
        }

        // reset the text color to a new color
        public void setTextColor(Brush b)
        {
            textcolor = b;
        }
        

        // debug only
        public string toString()
        {
            string line = "MyCheckbox: box[" + box.X + "," + box.Y + "," + box.Width + "," + box.Height + "] text=" + text;
            return line;
        }


    }
}
