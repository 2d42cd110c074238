/*
 * Shows the divisions of one army as a row of units and lets the player pick which of them move
 * off together. The constructor keeps the caller's two DivList objects, builds one BattleDiv per
 * division and starts with one division selected. Clicks toggle selection only on divisions whose
 * isMoved flag is false. Each button handler refills those same list objects in place and closes
 * the form, so the caller reads the outcome from the lists; result is set to 0. Drawing is
 * composed into a bitmap by UpdateScreen and copied to the window by DrawScreen and the Paint
 * handler.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BattleMeister
{
	public class ArmySplit : System.Windows.Forms.Form
	{
        /// <summary>
        /// Sized to the client area; UpdateScreen draws into it, and DrawScreen and ArmySplit_Paint
        /// copy it to the window.
        /// </summary>
        Bitmap screen;
        Point statusPt1 = new Point(30, 165);
        Point statusPt2 = new Point(30, 190);
        Point headerPt = new Point(0, 5);
        string headerLine = "";
        string statusLine1 = "";
        string statusLine2 = "";
        StringFormat hdFormat;

        /// <summary>
        /// One slot per on-screen box, filled from index 0 in list order; unused slots stay null
        /// and every loop skips them.
        /// </summary>
        BattleDiv[] bdA = new BattleDiv[BuildScreen.NUM_BOXES];
        /// <summary>
        /// Where the selection marker for the same slot of bdA is drawn, 60 pixels below the unit.
        /// </summary>
        Point[] movingPt = new Point[BuildScreen.NUM_BOXES];
        /// <summary>
        /// Both fields hold the caller's own list objects, so clearing and adding to them here
        /// changes what the caller sees.
        /// </summary>
        DivList divPerm;    // the division lists from and to main area
        DivList divTemp;    // use these two lists to init this class and 'return values'

        ImageHolder.ArmyColor _movcolor;
        string sideName = "unknown";

		private System.Windows.Forms.Button CancelMoveButton;
		private System.Windows.Forms.Button UndoMovesButton;
        private System.Windows.Forms.Button MoveAllButton;
        private System.Windows.Forms.Button MoveSelectedButton;
		private System.ComponentModel.IContainer components = null;

        public ArmySplit(ref DivList perml, ref DivList templ, out int result, string sdName)
		{
            divPerm = perml;
            divTemp = templ;
            sideName = sdName;
            // Reads item 0, so the list must hold at least one division when the form is built.
            _movcolor = perml.GetItem(0).own;
            MyLog.WriteLine("ArmySplit:1: movcolor=" + _movcolor);
            hdFormat = new StringFormat();
            hdFormat.Alignment = StringAlignment.Center;
            hdFormat.LineAlignment = StringAlignment.Center;


			// Must run before the bitmap is created, because it sets ClientSize to 910 by 286,
			// which gives the bitmap its size.
			InitializeComponent();
            screen = new Bitmap(ClientSize.Width, ClientSize.Height);
            LoadBatDivArray(perml);

            UpdateHeader("Click on a unit to select it", false);
            UpdateScreen();
            DrawScreen();

            result = 0;
		}

        private void LoadBatDivArray(DivList perml)
        {
            int StrongestValue = divPerm.strongestCombatValue();
            // This value is compared with slot indices below, so only the slot whose index equals
            // it starts selected; if it matches no slot, none does.
            int cmax = divPerm.WeakestHealthy();
            MyLog.WriteLine("LoadBatDivA:1: permlen=" + perml.Length);
            for (int i = 0; i < perml.Length; i++) {
                // Units are laid out left to right 50 pixels apart at y 60: slot 0 sits at x 50
                // and slot 3 at x 200.
                bdA[i] = new BattleDiv(perml.GetItem(i), 50 + (i * 50), 60, false, StrongestValue);
                // unmoved units can be selected
                bdA[i].SetActive(false);
                movingPt[i] = new Point(50 + (i * 50), 120);
                // set only the weakest healthy div active
                if (i == cmax)
                    bdA[i].SetActive(true);
            }
        }

        // update the perm and temp list iffen there are changes
        private void UnloadBatDivList(ref DivList perml, ref DivList templ)
        {
            // Both lists are emptied first, so after the loop each non-null division sits in
            // exactly one of them.
            perml.Clear();
            templ.Clear();
            BattleDiv bd;
            for (int i = 0; i < BuildScreen.NUM_BOXES; i++) {
                bd = bdA[i];
                if (bd != null) {
                    // unloading
                    // active divisions go to the split temp list
                    // nonactive divisions go to the perm list
                    if (!bd.GetActive())
                        perml.AddDiv(bd.GetDiv());
                    else
                        templ.AddDiv(bd.GetDiv());
                }
            }
        }

        // update the status and header lines
        public void UpdateStatus(string value1, string value2, bool drawFlag)
        {
            // The old text is kept so a redraw happens only when a line changes; repeated mouse
            // moves over the same unit then cause no drawing.
            string oldstat1 = this.statusLine1;
            string oldstat2 = this.statusLine2;

            statusLine1 = value1;
            statusLine2 = value2;
            if (drawFlag && (!statusLine1.Equals(oldstat1) || !statusLine2.Equals(oldstat2))) {
                UpdateScreen();
                DrawScreen();
            }
        }

        public void UpdateHeader(string value, bool drawFlag)
        {
            headerLine = value;
            if (drawFlag) {
                UpdateScreen();
                DrawScreen();
            }
        }

        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            MyLog.WriteLine("CancelButton_Click:1: ");
            
            // set all the divisions inactive == none can move
            for (int i = 0; i < BuildScreen.NUM_BOXES; i++)
                if (bdA[i] != null)
                    bdA[i].SetActive(false);
            // With every division cleared first, the unload puts all of them into the permanent
            // list and leaves the temporary list empty.
            UnloadBatDivList(ref divPerm, ref divTemp);
            this.Close();
        }

        // set all of the unmoved divisions to be movable
        private void MoveAllButton_Click(object sender, System.EventArgs e)
        {
            int i;

            // set all the divisions active == move all
            for (i = 0; i < BuildScreen.NUM_BOXES; i++) {
                BattleDiv bd = bdA[i];
                if (isUnmovedBd(bd)) {
                    bd.SetActive(true);
                }
            }
            // Reuses the Move Selected path, which splits the divisions by the active flags just
            // set and closes the form.
            MoveSelectedButton_Click(sender, e);
        }

        private void MoveSelectedButton_Click(object sender, System.EventArgs e)
        {
            // unload the divisions marked active to the move list

            UnloadBatDivList(ref divPerm, ref divTemp);

            this.Close();
        }

        // go back to the choosen movement square and put the divisions
        // back in the main area. there can be more than one unit back there, 
        // so don't just create a new army, restore the divisions
        private void UndoMovesButton_Click(object sender, System.EventArgs e)
        {
            // Both lists are rebuilt here; divisions handed back to their starting square go into
            // neither list, and the temporary list stays empty.
            divPerm.Clear();
            divTemp.Clear();
            // ok, we're going back to the selected square and reseting all
            // units. instruct the originating gui that their units have moved back! 
            int i;
            BattleDiv bd;
            Div div;
            int strongest = Utility.board.getStrongest();
            for (i = 0; i < BuildScreen.NUM_BOXES; i++) {
                bd = bdA[i];
                if(bd == null)
                    continue;
                div = bd.GetDiv();
                // Unmoved divisions, and those whose move ended where it began, stay with this
                // group.
                if (!div.isMoved) {
                    divPerm.AddDiv(div);
                    continue;
                }
                if (div.fromXY == div.toXY) {
                    divPerm.AddDiv(div);
                    continue;
                }
                // pretend we didn't already move
                Square sq = Utility.board.getSquare(div.fromXY.X, div.fromXY.Y);
                // The square the division came from gets a new army of the division's owner if it
                // has none, so RestoreDiv has a target.
                Army ar = sq.getArmy1();
                if (ar == null) {
                    // create it and restore
                    ar = new Army(div.own, Utility.GetNextId(), sq, new DivList(), strongest);
                    sq.setArmy1(ar);
                }
                // When RestoreDiv returns false, the division stays here instead of dropping out
                // of both lists.
                if (!ar.RestoreDiv(div, strongest)) {
                    divPerm.AddDiv(div);
                } else {
                    // the div arleady has had it's fromXY set so can attack back
                }
            }
            
            this.Close();
        }

        // the entire screen
        public void UpdateScreen()
        {
            MyLog.WriteLine("ArmySplit.updateScreen: start at ms=" + Utility.GetNowMilliseconds());
            // do our thing - NO we aren't persistant!
            int i;
            BattleDiv bd;
            Graphics dc = Graphics.FromImage(screen);
            // background
            dc.FillRectangle(Brushes.OliveDrab, 0, 0, ClientSize.Width, ClientSize.Height);

            Brush movebrush = ImageHolder.ArmyColorToBrush(_movcolor);

            for (i = 0; i < BuildScreen.NUM_BOXES; i++) {
                bd = bdA[i];
                if (bd != null) {
                    bd.draw(dc);
                    if (bd.GetActive()) {
                        // The marker is two rectangles in the army color: a 20 by 12 block, then a
                        // 20 by 6 strip to its right, 3 pixels lower.
                        dc.FillRectangle(movebrush, movingPt[i].X, movingPt[i].Y, 20, 12);
                        dc.FillRectangle(movebrush, movingPt[i].X + 20, movingPt[i].Y + 3, 20, 6);
                    }                    
                }
            }
            dc.DrawString(statusLine1, ImageHolder.arial14, Brushes.Black, statusPt1);
            dc.DrawString(statusLine2, ImageHolder.arial14, Brushes.Black, statusPt2);
            // The header is centred both ways in a 25 pixel band across the full width, starting
            // at y 5.
            Rectangle r3 = new Rectangle(headerPt.X, headerPt.Y, ClientSize.Width, 25);
            dc.DrawString(headerLine, ImageHolder.arial18b, Brushes.Black, r3, hdFormat);
            dc.Dispose();
        }

        public void DrawScreen()
        {
            // Draws at once through a new Graphics object, so changes show without waiting for a
            // paint message; later repaints of the window go through ArmySplit_Paint.
            Graphics dc = this.CreateGraphics();
            dc.DrawImage(screen, 0, 0);
            dc.Dispose();
        }

        private void ArmySplit_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics dc = e.Graphics;
            dc.DrawImage(screen, 0, 0);
        }

        private void ArmySplit_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Point p = new Point(e.X, e.Y);
            BattleDiv bd;
            int bdi = LocInArray(p);
            // When the pointer is over no unit, both status lines are blanked.
            if (bdi != -1) {
                bd = bdA[bdi];
                Div div = bd.GetDiv();
                UpdateStatus("Division #" + bd.GetId() + " (" + bd.GetChp() + "/" + bd.GetMhp() + " hp)",
                    (this.sideName + " " + div.getTypeString() + " Division"), true);
            } else
                UpdateStatus("", "", true);
        }

        // return the array index of a the division location that we clicked in.
        // return -1 if none
        private int LocInArray(Point p)
        {
            // Slots are searched in order, so where unit areas overlap the lowest index wins.
            for (int i = 0; i < BuildScreen.NUM_BOXES; i++) {
                BattleDiv bd = bdA[i];
                if (bd != null) {
                    if (bd.LocInUnit(p))
                        return i;
                }
            }
            return -1;
        }

        // return false if the division's moved
        public bool isUnmovedBd(BattleDiv bd)
        {
            // A null slot counts as moved, so callers can pass any slot without checking it first.
            if (bd == null)
                return false;
            if (bd.GetDiv().isMoved)
                return false;
            return true;
        }

        private void ArmySplit_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            int bdi;
            BattleDiv bd = null;

            // get the division under the mouse
            bdi = LocInArray(new Point(e.X, e.Y));
            if (bdi == -1)
                return;
            bd = bdA[bdi];

            // shortcut some illegal select options
            if (isUnmovedBd(bd)) {
                // Clicks on moved divisions do nothing, so this toggle cannot add them to the move
                // group.
                bd.SetActive(!bd.GetActive());
                UpdateScreen();
                DrawScreen();
            }
        }

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				// The bitmap and string format belong to this form and are released with it.
				screen.Dispose();
				hdFormat.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.CancelMoveButton = new System.Windows.Forms.Button();
            this.UndoMovesButton = new System.Windows.Forms.Button();
            this.MoveAllButton = new System.Windows.Forms.Button();
            this.MoveSelectedButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // CancelMoveButton
            // 
            this.CancelMoveButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.CancelMoveButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CancelMoveButton.Location = new System.Drawing.Point(589, 238);
            this.CancelMoveButton.Name = "CancelMoveButton";
            this.CancelMoveButton.Size = new System.Drawing.Size(81, 32);
            this.CancelMoveButton.TabIndex = 0;
            this.CancelMoveButton.Text = "Cancel";
            this.CancelMoveButton.UseVisualStyleBackColor = false;
            this.CancelMoveButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // UndoMovesButton
            // 
            this.UndoMovesButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UndoMovesButton.Location = new System.Drawing.Point(416, 238);
            this.UndoMovesButton.Name = "UndoMovesButton";
            this.UndoMovesButton.Size = new System.Drawing.Size(167, 32);
            this.UndoMovesButton.TabIndex = 1;
            this.UndoMovesButton.Text = "Undo Moves Here";
            this.UndoMovesButton.UseVisualStyleBackColor = true;
            this.UndoMovesButton.Click += new System.EventHandler(this.UndoMovesButton_Click);
            // 
            // MoveAllButton
            // 
            this.MoveAllButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MoveAllButton.Location = new System.Drawing.Point(159, 238);
            this.MoveAllButton.Name = "MoveAllButton";
            this.MoveAllButton.Size = new System.Drawing.Size(115, 32);
            this.MoveAllButton.TabIndex = 2;
            this.MoveAllButton.Text = "Move All";
            this.MoveAllButton.UseVisualStyleBackColor = true;
            this.MoveAllButton.Click += new System.EventHandler(this.MoveAllButton_Click);
            // 
            // MoveSelectedButton
            // 
            this.MoveSelectedButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MoveSelectedButton.Location = new System.Drawing.Point(280, 238);
            this.MoveSelectedButton.Name = "MoveSelectedButton";
            this.MoveSelectedButton.Size = new System.Drawing.Size(130, 32);
            this.MoveSelectedButton.TabIndex = 3;
            this.MoveSelectedButton.Text = "Move Selected";
            this.MoveSelectedButton.UseVisualStyleBackColor = true;
            this.MoveSelectedButton.Click += new System.EventHandler(this.MoveSelectedButton_Click);
            // 
            // ArmySplit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(910, 286);
            this.Controls.Add(this.MoveSelectedButton);
            this.Controls.Add(this.MoveAllButton);
            this.Controls.Add(this.UndoMovesButton);
            this.Controls.Add(this.CancelMoveButton);
            this.Location = new System.Drawing.Point(10, 10);
            this.Name = "ArmySplit";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Move Army";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ArmySplit_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ArmySplit_MouseClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ArmySplit_MouseMove);
            this.ResumeLayout(false);

		}


		#endregion

	}
}
