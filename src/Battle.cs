/*
 * Runs one battle between two division lists as a modal-style form that is advanced one half-round
 * per Fight click. The constructor wraps every division of both sides in a BattleDiv inside one
 * shared list (bdl), and each round the firing side's units each pick a random enemy, blink a
 * cross and splat marker, deal damage and remove the target when its HP reaches zero. The whole
 * scene is redrawn into an off-screen bitmap and copied straight onto the form. Surviving active
 * units are written back into the caller's lists once the END state is handled, including when the
 * window is closed early.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace BattleMeister
{
	public class Battle : System.Windows.Forms.Form
	{
		/// <summary>
		/// In FightRound only DEFFIRE and ATKFIRE fire shots and move the state on; END hands the
		/// survivors back, and START, ATKBOM and DEFBOM only rewrite the header.
		/// </summary>
		public enum BSTATE	{	START, ATKBOM, DEFBOM, DEFFIRE, ATKFIRE, END };

		private System.Windows.Forms.Button FightButton;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Besides the designer components, this releases the off-screen bitmap, the header format
		/// and both fonts; the fonts are null-checked because the constructor may have failed to
		/// create them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
            {
                components.Dispose();
            }
			if (disposing)
			{
				screen.Dispose();
				hdFormat.Dispose();
				if (statusFont != null) statusFont.Dispose();
				if (headerFont != null) headerFont.Dispose();
			}
            base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.FightButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// FightButton
			// 
			this.FightButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.FightButton.Location = new System.Drawing.Point(821, 507);
			this.FightButton.Name = "FightButton";
			this.FightButton.Size = new System.Drawing.Size(95, 30);
			this.FightButton.TabIndex = 0;
			this.FightButton.Text = "Fight";
			this.FightButton.UseVisualStyleBackColor = false;
			this.FightButton.Click += new System.EventHandler(this.FightButton_Click);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Silver;
			ClientSize = new System.Drawing.Size(921, 544);
			this.Controls.Add(this.FightButton);
			this.Name = "Battle";
			this.Text = "Battle";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Battle_Paint);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Battle_FormClosing);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Battle_MouseMove);
			this.ResumeLayout(false);

		}
		
		private string headerLine = "";		// instructions
		private string statusLine1 = "";	// mouse over text
		private string statusLine2 = "";	// causualty html
			
		DivList divAtk;
		DivList divDef;		// input

		/// <summary>
		/// Holds attackers first, then defenders. Removing a unit shifts every later index down by
		/// one, which FireAll and the marker indexes depend on.
		/// </summary>
		BattleDivList bdl = null;
		
		Bitmap screen;
		Point statusPt1;
		Point statusPt2;
		Point headerPt;
		Font statusFont;
		Font headerFont;
		StringFormat hdFormat;
		
		BSTATE state = BSTATE.DEFFIRE;
		private ImageHolder.ArmyColor _atkcolor;
		private string _atkName;
		private ImageHolder.ArmyColor _defcolor;
		private string _defName;

		volatile int _fireIdx = -1;		// shows the guy who gets to fire, if no fire in progress then -1
		volatile int _targetIdx = -1;	// shows the target

		/// <summary>
		/// The two lists are kept by reference, so the END state clears and refills the caller's
		/// own objects with the survivors. Side colours come from the first division of each list,
		/// and result is always set to 0.
		/// </summary>
		public Battle(ref DivList atkl, string aName, ref DivList defl, string dName, out int result)
		{
			divAtk = atkl; // don't copy, input divisions will be modified
			divAtk.MarkFought(true);
			divDef = defl;
			divDef.MarkFought(true);
			_atkcolor = atkl.GetItem(0).own;
			_atkName = aName;
			_defcolor = defl.GetItem(0).own;
			_defName = dName;
			
			statusPt1 = new Point(30, 475);
			statusPt2 = new Point(30, 500);
			headerPt = new Point(0, 5);
			hdFormat = new StringFormat();
			hdFormat.Alignment = StringAlignment.Center;
			hdFormat.LineAlignment = StringAlignment.Center;
			try
			{
				statusFont = new Font("Arial", 14);
				headerFont = new Font("Arial", 24);
			}
			catch (Exception ex)
			{
				MyLog.WriteLine("Battle(): Can't create Arial 14/18 font, ex: " + ex);
			}

			InitializeComponent();

			// This is created after InitializeComponent because that call sets ClientSize to
			// 921×544, which fixes the bitmap size.
			screen = new Bitmap(ClientSize.Width, ClientSize.Height);
			// drawFlag is false here because bdl is still null, and UpdateScreen would walk it.
			UpdateState(BSTATE.DEFFIRE, false);
			
			LoadBatDivList(atkl, defl);
			
			UpdateScreen();
			DrawScreen();
			
			result = 0;
		}
		
		// for each div in battleground create a battlediv
		// put the atk divs on the left and the def divs on the right
		// move defending divs towards the right, enough so they don't both appear at once
		// for battle units, compute strongest, pass the value to each constructor
		// then each can scale bitmap
		
		private void LoadBatDivList(DivList atkl, DivList defl)
		{
			int strPower;
			
			// Both sides are sized against the single stronger value, so unit pictures stay
			// comparable across the two armies.
			int aps = atkl.strongestCombatValue();
			int dps = defl.strongestCombatValue();
			
			strPower = aps > dps ? aps : dps;
			
			bdl = new BattleDivList();
			for (int i = 0;  i < atkl.Length;  i ++)
			{
				// Unit i of a side sits at x = 50 + 50i, so i = 2 gives 150. Attackers get y
				// 90–109 and defenders y 291–310, taken from Random.Next(20) in the range 0–19.
				bdl.Add(new BattleDiv(atkl.GetItem(i), 50+i*50, 90+Utility.random.Next(20), true, strPower));
			}

			for (int i = 0;  i < defl.Length;  i ++)
			{
				bdl.Add(new BattleDiv(defl.GetItem(i), 50+i*50, 310-Utility.random.Next(20), true, strPower));
			}
		}
		
		/// <summary>
		/// Only active BattleDivs of the two battle colours are kept. The Div objects added are the
		/// copies each BattleDiv made, so HP changes from the fight go back with them.
		/// </summary>
		private void UnloadBatDivList(ref DivList atkl, ref DivList defl)
		{
			atkl.Clear();
			defl.Clear();
			BattleDiv bdiv;
			for (int i = 0;  i < bdl.Length;  i ++)
			{
				bdiv = bdl.GetItem(i);
				if (bdiv.GetOwner() == _atkcolor && bdiv.GetActive() == true)
					atkl.AddDiv(bdiv.GetDiv());
				else if (bdiv.GetOwner() == _defcolor && bdiv.GetActive() == true)
					defl.AddDiv(bdiv.GetDiv());
			}
		}
		
		public void UpdateState(BSTATE newState, bool drawFlag)
		{
			switch (newState)
			{
				case BSTATE.START:
				    state = BSTATE.START;
				    UpdateHeader("START not implemented", drawFlag);
				    break;
				case BSTATE.ATKBOM:
				    state = BSTATE.ATKBOM;
				    UpdateHeader("ATKBOM not implemented", drawFlag);
				    break;
				case BSTATE.DEFBOM:
				    state = BSTATE.DEFBOM;
				    UpdateHeader("DEFBOM not implemented", drawFlag);
				    break;
				case BSTATE.DEFFIRE:
				    state = BSTATE.DEFFIRE;
				    UpdateHeader("Defenders Fire", drawFlag);
				    break;
				case BSTATE.ATKFIRE:
				    state = BSTATE.ATKFIRE;
				    UpdateHeader("Attackers Fire", drawFlag);
				    break;
				case BSTATE.END:
				    state = BSTATE.END;
				    UpdateHeader("Battle Over", drawFlag);
				    break;
				default:
				    newState = BSTATE.START;
				    UpdateHeader("Unknown state", drawFlag);
				    break;
			}
		}
		
		public void UpdateStatus(string value1, string value2, bool drawFlag)
		{
			// A redraw happens only when drawFlag is set and at least one line actually changed,
			// so a mouse move over the same unit costs nothing.
			string sav1 = statusLine1;
			string sav = statusLine2;
			statusLine1 = value1;
			statusLine2 = value2;
			if (drawFlag && (!statusLine1.Equals(sav1) || !statusLine2.Equals(sav)))
			{
				UpdateScreen();
				DrawScreen();
			}
		}
		
		public void UpdateHeader(string value, bool drawFlag)
		{
			headerLine = value;
			// Unlike UpdateStatus, the header is redrawn whenever drawFlag is set, even if the
			// text is unchanged.
			if (drawFlag == true)
			{
				UpdateScreen();
				DrawScreen();
			}
		}

		private void FightButton_Click(object sender, System.EventArgs e)
		{
			if (FightRound(true) == true)
				Close();
		}

		// return true when battle must end
		private bool FightRound(bool dispFlag)
		{
			bool done = false;
			
			MyLog.WriteLine("FightRound:1: state=" + state + ", dispFlag=" + dispFlag);
			// Each call runs one side's volley and then picks the next state: the other side fires
			// if it still has active units, otherwise END. The next call in END performs the
			// hand-back and returns true.
			switch (state)
			{
				case BSTATE.START:
				    UpdateState(BSTATE.START, true);
				    break;
				case BSTATE.DEFBOM:
				    UpdateState(BSTATE.DEFBOM, true);
				    break;
				case BSTATE.ATKBOM:
				    UpdateState(BSTATE.ATKBOM, true);
				    break;
				case BSTATE.DEFFIRE:
				    UpdateHeader("Defenders Fire", true);
				    if (dispFlag == true)
				    	ImageHolder._defFire.Play();
					// The defenders' volley runs first; the attackers' survivors are then counted
					// to decide between ATKFIRE and END.
					FireAll(_defcolor, dispFlag);
				    if (bdl.CountColor(_atkcolor) > 0)
				    	UpdateState(BSTATE.ATKFIRE, true);
				    else
				    	UpdateState(BSTATE.END, true);
					break;
				case BSTATE.ATKFIRE:
				    UpdateHeader("Attackers Fire", true);
				    if (dispFlag == true)
				    	ImageHolder._atkFire.Play();
				    FireAll(_atkcolor, dispFlag);
				    if (bdl.CountColor(_defcolor) > 0)
				    	UpdateState(BSTATE.DEFFIRE, true);
				     else
				    	UpdateState(BSTATE.END, true);
					break;
				case BSTATE.END:
				    // Rebuilding from bdl gives the same lists each time this runs, so reaching
				    // END more than once is harmless.
				    UnloadBatDivList(ref divAtk, ref divDef);
					MyLog.WriteLine("FightButton_Click:2:\n");
					done = true;
					break;
			}

			return done;
		}
		
		private void FireAll(ImageHolder.ArmyColor col, bool dispFlag)
		{
			// The loop walks bdl while FireTarget may remove entries from it, so the index is
			// corrected after each shot.
			for (int i = 0;  i < bdl.Length;  i ++)
			{
				BattleDiv b = bdl.GetItem(i);
				if (b.GetActive() == true && b.GetOwner() == col)
				{
				    // If the unit at 5 kills a target at 2, the firer moves to 4 and the next
				    // firer to 5; the i-- here followed by the loop's i++ lands back on 5.
				    FireTarget(i, col, dispFlag);
				    if (i >= bdl.Length || bdl.GetItem(i) != b)
				    	i--;		// our target stood before us, the next firer moved into our place
				}
			}

			// we can't wait until we draw this in draw loop, we don't know when it'll happen.
			int ms = bdl.strongestCombatValue();
			// The strongest value can drop after losses, so every bitmap is resized against the
			// new value.
			for (int i = 0;  i < bdl.Length;  i ++)
			{
				BattleDiv b = bdl.GetItem(i);
				b.GetDivBitmap(ImageHolder.ArmyAlpha.ALPHA_100, ms);	// reload everybody
			}
		}

		// find somebody alive on the other side
		// fireIdx = index of the unit that fires--passed in
		public void FireTarget(int fireIdx, ImageHolder.ArmyColor col, bool dispFlag)
		{
			// GetTarget treats any active unit of a different colour as an enemy and returns -1
			// when none is left.
			int targetIdx = bdl.GetTarget(col);		// index of the unit it fires at
			if (targetIdx == -1)
				return;			// all gone
			
			int i;
			BattleDiv attacker = bdl.GetItem(fireIdx);
			BattleDiv target = bdl.GetItem(targetIdx);
			int dmg = attacker.calcDamage(target);
			int dchp;
			
			MyLog.WriteLine("FireTarget: firing unit: idx="+fireIdx+", type="+attacker.GetDivType() + ", chp="+attacker.GetChp() + ", dmg="+dmg);
			MyLog.WriteLine("            target unit: idx="+targetIdx+", type="+target.GetDivType() + ", chp="+target.GetChp());
			
			if (dispFlag)
				UpdateStatus("", "Firing for " + dmg + " damage.", false);
			
			// The markers blink four times with 100 ms per phase, about 800 ms in all. Sleep
			// blocks the UI thread, which is why each frame is pushed out by DrawScreen directly.
			for (i = 0;  i < 4;  i ++)
			{
				this._fireIdx = fireIdx;	// this is used to figure out which unit to draw the cross behind
				this._targetIdx = targetIdx;
				if (dispFlag == true)
				{
					UpdateScreen();
					DrawScreen();
					Thread.Sleep(100);
				}
				
				this._fireIdx = -1;
				this._targetIdx = -1;
				if (dispFlag == true)
				{
					UpdateScreen();
					DrawScreen();
					Thread.Sleep(100);
				}
			}
			

			dchp = target.GetChp();
			dchp -= dmg;
			// The target is removed by index, shifting later units. The object is still held in
			// target, so the lines below still set its HP, which may be zero or negative.
			if (dchp <= 0)
			{
				bdl.RemoveIdx(targetIdx);
				if (dispFlag == true)
				{
					ImageHolder._shortScream.Play();
					UpdateStatus("", "*** Target Destroyed ***", true);
					MyLog.WriteLine("FireTarget: target destroyed");
					Thread.Sleep(300);
				}
			}
			target.SetChp(dchp);		// this refreshes screen icon when we call draw
			int ms = bdl.strongestCombatValue();
			target.GetDivBitmap(ImageHolder.ArmyAlpha.ALPHA_100, ms);	// reload the target
			if (dispFlag)
			{
				DrawScreen();
			}
		}
		
		// draw all active units, the fire markers and the text lines into the off-screen bitmap
		public void UpdateScreen()
		{
			// Units are drawn in list order, then the cross and splat on top of them, then the two
			// status lines and the centred header.
			Graphics g = Graphics.FromImage(screen);
			g.FillRectangle(Brushes.OliveDrab, 0, 0, ClientSize.Width, ClientSize.Height);
			BattleDiv bdiv;
			for (int i = 0;  i < bdl.Length;  i ++)
			{
				bdiv = bdl.GetItem(i);
				if (bdiv.GetActive() == true)
					bdiv.draw(g);
			}
			Point p;
			if (_fireIdx >= 0)
			{
				p = bdl.GetItem(_fireIdx).GetLoc();
				g.DrawImage(ImageHolder.crossBitmap, p.X, p.Y);
			}
			if (_targetIdx >= 0)
			{
				p = bdl.GetItem(_targetIdx).GetLoc();
				g.DrawImage(ImageHolder.splatBitmap, p.X, p.Y);
			}
			g.DrawString(statusLine1, statusFont, Brushes.Black, statusPt1);
			g.DrawString(statusLine2, statusFont, Brushes.Black, statusPt2);
            Rectangle r = new Rectangle(headerPt.X, headerPt.Y, ClientSize.Width, 35);
            g.DrawString(headerLine, headerFont, Brushes.Black, r, hdFormat);
			g.Dispose();
		}
		
		// copy the off-screen bitmap onto the form
		public void DrawScreen()
		{
			// This paints onto the form immediately instead of waiting for a Paint message, which
			// could not arrive while FireTarget sleeps on the UI thread.
			Graphics gs = this.CreateGraphics();
			gs.DrawImage(screen, 0, 0);
			gs.Dispose();
		}

		/// <summary>
		/// Paint only repaints the last composed bitmap, so uncovering the window does not
		/// recompose the scene.
		/// </summary>
		private void Battle_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.DrawImage(screen, 0, 0);
		}

		private void Battle_MouseMove(object sender, MouseEventArgs e)
		{
			Point p = new Point(e.X, e.Y);
			// This finds the first unit whose bitmap rectangle contains the pointer; removed units
			// are no longer in bdl and cannot be hit.
			BattleDiv b = bdl.LocInList(p);
			if (b != null)
			{
				String ownName = _defName;
				if (b.GetOwner() == _atkcolor)
					ownName = _atkName;
				UpdateStatus("Division #" + b.GetId() + " (" + b.GetChp() + "/" + b.GetMhp() + " hp)", ownName + " " + b.GetDiv().getTypeString() + " Division", true);
			}
			else
				UpdateStatus("", "", true);
		}

		private void Battle_FormClosing(object sender, FormClosingEventArgs e)
		{
			MyLog.WriteLine("Battle_FormClosing: start, resolving the battle");
			// The remaining rounds are fought without sounds or pauses until the END state hands
			// back the survivors. After a Fight click has already reached END, this runs one more
			// hand-back, which rebuilds the same lists.
			while (true)
			{
				if (FightRound(false) == true)
					break;
			}
		}

	}
}
