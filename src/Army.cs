/********************
*
*	class Army (and DivList)
*
********************/

namespace BattleMeister
{
	using System.Drawing;
	using System.IO;
	using System.Collections.Generic;
	
	/// <summary>
	/// Army groups up to 16 divisions under one owner and id, tracks where it began the turn
	/// (fromPt) and where it is headed (toPt) as (column,row), and caches the flagstand bitmap
	/// drawn for it.
	/// </summary>
	public class Army
	{
		public ImageHolder.ArmyColor own;
		public int id;
		
		/// <summary>
		/// fromPt is the square the army started the turn on; MarkUnMoved copies toPt into it, so
		/// after that call both points agree.
		/// </summary>
		private Point fromPt = new Point();
		/// <summary>
		/// toPt is the square the army is moving to; MarkMoved and setToPt change it, and
		/// RestoreDiv only accepts divisions whose fromXY equals it.
		/// </summary>
		private Point toPt = new Point();
		/// <summary>
		/// Stays null until setArmyBitmap runs, because ImageHolder.getArmyBitmap fills it through
		/// a ref parameter.
		/// </summary>
		private Bitmap armybitmap = null;	// big bitmap
		
		/// <summary>
		/// Each Army owns its own DivList; setDivList and copy build new lists of copied Divs
		/// rather than sharing the caller's.
		/// </summary>
		private DivList divlist;
		
		/// <summary>
		/// Blank constructor
		/// </summary>
		public Army()
		{
			// own and id keep their defaults and the bitmap stays null; read is expected to fill
			// them in from a file.
			this.divlist = new DivList();
			return;
		}
		
		/// <summary>
		/// main constructor
		/// </summary>
		public Army(ImageHolder.ArmyColor owner, int unitid, Square sq, DivList dl, int strongestArmy)
		{
			MyLog.WriteLine("Army: constructor(owner='" + owner + "')");
			this.own = owner;
			this.id = unitid;
			this.fromPt = new Point(sq.col, sq.row);
			this.toPt = new Point(sq.col, sq.row);
			// The divisions must be in place before setArmyBitmap, because the bitmap size comes
			// from getStrength over this list.
			this.setDivList(dl);
			this.setArmyBitmap(strongestArmy);
			return;	
		}
		
		/// <summary>
		/// Parses one army record from the stream. Returns null on success, otherwise a status
		/// string ("EOF", "ENDUNIT", "MISSLABEL", "BAD", "BADFROMPT", "BADTOPT", "MISSDIVLABEL") or
		/// the unexpected line itself, so the caller can tell the end of a unit list from a format
		/// error. Non-numeric fields make Convert.ToInt32 throw instead of returning a status.
		/// </summary>
		public string read(FileStream fs)
		{
			string readstr;
			
/**
# own:id:frompt:topt
R:1:10,7:10,7
DIV
# own:id:type:chp:mhp
DIV
# own:id:type:chp:mhp
...
ENDDIV
ENDUNIT
***/
			if ((readstr = Utility.readRealLine(fs)) == null)
			{
				MyLog.WriteLine("readArmy: Unexpected EOF!");
				return "EOF";
			}
			// Checked before the ARMY label so a caller looping over armies can stop cleanly when
			// the unit section ends.
			if (readstr.CompareTo("ENDUNIT") == 0)
				return "ENDUNIT";	// caller will ignore if it's the last one
			
			if (readstr.CompareTo("ARMY") != 0)
			{
				MyLog.WriteLine("readArmy: Missing ARMY label!");
				return "MISSLABEL";
			}

			if ((readstr = Utility.readRealLine(fs)) == null)
			{
				MyLog.WriteLine("Army.read:2: Unexpected EOF!");
				return "EOF";
			}			
			//R:1:10,7:10,7
			string[] divarray = readstr.Split(new char[] { ':' });
			if (divarray.Length != 4) return "BAD";
			
			// The owner is the first character of the first field; an empty first field would
			// throw IndexOutOfRangeException here.
			this.own = Utility.ColorLetterToColor(divarray[0][0]);
			this.id = System.Convert.ToInt32(divarray[1]);
			
			string[] str2 = divarray[2].Split(new char[] { ',' });
			if (str2.Length != 2) return "BADFROMPT";
			// For "R:1:10,7:10,7" this gives owner from 'R', id 1, fromPt (10,7) and, below, toPt
			// (10,7).
			this.fromPt = new Point(System.Convert.ToInt32(str2[0]), System.Convert.ToInt32(str2[1]));
			
			string[] str3 = divarray[3].Split(new char[] { ',' });
			if (str3.Length != 2) return "BADTOPT";
			this.toPt = new Point(System.Convert.ToInt32(str3[0]), System.Convert.ToInt32(str3[1]));

			if ((readstr = Utility.readRealLine(fs)) == null)
			{
				MyLog.WriteLine("Army.read:3: Unexpected EOF!");
				return "EOF";
			}			
			
			if (readstr.CompareTo("DIV") != 0)
			{
				MyLog.WriteLine("readArmy: Missing DIV label!");
				return "MISSDIVLABEL";
			}
			
			Div d;
			// Div.read returns null when it parsed a division, "ENDDIV" at the end of the list,
			// and anything else is an error passed straight back. AddDiv refuses divisions past
			// the sixteenth.
			while (true)
			{
				d = new Div();
				readstr = d.read(fs, this.fromPt);
				if (readstr == null)
				{
					this.divlist.AddDiv(d);
				}
				else if (readstr.CompareTo("ENDDIV") == 0)
				{
					break;
				}
				else
				{
					return readstr;
				}
			}
			
			if ((readstr = Utility.readRealLine(fs)) == null)
			{
				MyLog.WriteLine("Army.read:4: Unexpected EOF!");
				return "EOF";
			}			
			
			if (readstr.CompareTo("ENDARMY") != 0)
			{
				return readstr;
			}
			
			// Uses a fixed 1000 as the strongest-army scale, so a strength under 200 shows as
			// TINY; Board.UpdateAllArmyBitmaps can later recompute against the board's real
			// maximum.
			this.setArmyBitmap(1000);
			
			return null;
		}
		
		/// <summary>
		/// Writes the same layout read parses: ARMY label, header comment, the owner:id:from:to
		/// line, the DivList block from DIV to ENDDIV, then ENDARMY. Always returns null.
		/// </summary>
		public string write(FileStream fs)
		{
			Utility.writeString(fs, "ARMY\n");
			Utility.writeString(fs, "# own:id:frompt:topt\n");
			Utility.writeString(fs, Utility.ColorToColorLetter(this.own) + ":" + this.id
				+ ":" + this.fromPt.X + "," + this.fromPt.Y
				+ ":" + this.toPt.X + "," + this.toPt.Y + "\n");

			this.divlist.write(fs);
			Utility.writeString(fs, "ENDARMY\n");
			return null;
		}
		
		/// <summary>
		/// Takes a division back only if there is room (fewer than 16) and the division started on
		/// this army's destination square; on either failure nothing changes and false is returned.
		/// </summary>
		public bool RestoreDiv(Div d, int strongestArmy)
		{
			if (this.divlist.Length >= 16) return false;
			if (this.toPt != d.fromXY) return false;
			d.ClearMove();
			this.divlist.AddDiv(d);
			this.setArmyBitmap(strongestArmy);
			return true;
		}
		
		/// <summary>
		/// Moves every division of afrom into this army and empties afrom's list, so afrom remains
		/// as an object with no divisions. TransferFrom adds through List.Add, so the 16-division
		/// limit of AddDiv is not applied here.
		/// </summary>
		public bool mergeInto(Army afrom, int strongestArmy)
		{
			if (afrom == null) return false;	// just in case we screw up

			this.divlist.TransferFrom(afrom.divlist);
			this.setArmyBitmap(strongestArmy);
			return true;
		}
		
		public void MarkFought(bool state)
		{
			this.divlist.MarkFought(state);
			return;
		}
		
		/// <summary>
		/// Commits the move: every division's fromXY and toXY become toPt with isMoved false, and
		/// fromPt catches up to toPt. A non-empty army then redraws at full alpha.
		/// </summary>
		public void MarkUnMoved(int strongestArmy)
		{
			this.divlist.MarkMoved(false, this.toPt);
			this.fromPt = this.toPt;
			this.setArmyBitmap(strongestArmy);
			return;
		}
		
		/// <summary>
		/// Only the destination changes: each division keeps its fromXY, gets toXY = newToPt and
		/// isMoved true, so the bitmap switches to 50% alpha.
		/// </summary>
		public void MarkMoved(Point newToPt, int strongestArmy)
		{
			this.divlist.MarkMoved(true, newToPt);
			this.toPt = newToPt;
			this.setArmyBitmap(strongestArmy);
			return;
		}
		
		public void logit(MyLog.Level lvl)
		{
			MyLog.WriteLine("Army.logit:    own=" + this.own + ", id=" + this.id + ", from=" + this.fromPt + ", to=" + this.toPt, lvl);
			this.divlist.Logit(lvl);
			MyLog.WriteLine("            End Army", lvl);
		}
		
		/// <summary>
		/// Sets the big army bitmap held by this Army object
		/// Based on owner, strength, and whether or not the player
		/// has moved all the divisions; NOTE this doesn't do the bitmaps that
		/// show what divisions are in the army, it just makes the flagstand
		/// </summary>
		/// <param name="strongestArmy">strongest Army in existence; used to determine
		/// the relative size, as opposed to calculating the absolute strength from every Division</param>
		public void setArmyBitmap(int strongestArmy)
		{
			// areAllDivisionsMoved is true for an empty list, so an army with no divisions is
			// drawn at 50% alpha.
			if (this.areAllDivisionsMoved() == false)
			{
				this.setArmyBitmap(ImageHolder.ArmyAlpha.ALPHA_100, strongestArmy);
			}
			else
			{
				this.setArmyBitmap(ImageHolder.ArmyAlpha.ALPHA_50, strongestArmy);
			}
			return;
		}
		
		public void setArmyBitmap(ImageHolder.ArmyAlpha alp, int strongestArmy)
		{
			ImageHolder.ArmySize s;
			int curstrength = this.getStrength();
			
			// Integer fifths of the strongest army set the size. With strongestArmy 1000: below
			// 200 TINY, below 400 SMALL, below 600 MEDIUM, below 800 LARGE, otherwise HUGE. A
			// strongestArmy of 0 makes every bound 0, so any non-negative strength is HUGE.
			if (curstrength < strongestArmy / 5)
				s = ImageHolder.ArmySize.TINY;
			else if (curstrength < 2 * strongestArmy / 5)
				s = ImageHolder.ArmySize.SMALL;
			else if (curstrength < 3 * strongestArmy / 5)
				s = ImageHolder.ArmySize.MEDIUM;
			else if (curstrength < 4 * strongestArmy / 5)
				s = ImageHolder.ArmySize.LARGE;
			else
				s = ImageHolder.ArmySize.HUGE;
			
			ImageHolder.getArmyBitmap(ref this.armybitmap, this.own, s, alp);
		}
		
		public bool areAllDivisionsMoved()
		{
			return this.divlist.areAllDivisionsMoved();
		}
		
		public static Army copy(Army a)
		{
			Army retval;
			
			// MemberwiseClone copies the Point structs and shares the bitmap reference; divlist is
			// replaced next so the copy does not share Div objects with the source.
			retval = (Army)a.MemberwiseClone();
			retval.divlist = new DivList(a.divlist); // make a deep copy
			
			return retval;
		}
		
		public Div find(int findid)
		{
			return this.divlist.Find(findid);
		}
		/// <summary>
		/// Sums getStrength over all divisions; an army with no divisions has strength 0.
		/// </summary>
		public int getStrength()
		{
			int retval = 0;
			for (int i = 0; i < this.divlist.Length; i++)
			{
				Div d = this.divlist.GetItem(i);
				retval += d.getStrength();
			}
			return retval;
		}
		
		/// <summary>
		/// Every division gets Heal called, with no early exit once one succeeds; the result is
		/// true if at least one division reported healing.
		/// </summary>
		public bool HealUnits(bool startFlag)
		{
			int i;
			Div d;
			bool retval = false;
			
			for (i = 0; i < this.divlist.Length; i++)
			{
				d = this.divlist.GetItem(i);
				if (d.Heal(startFlag))
					retval = true;
			}
			return retval;
		}
		
		public int GetMovableDivCount()
		{
			return this.divlist.GetMovableDivCount();
		}
		
		/// <summary>
		/// Collects the unmoved divisions themselves (not copies), or only the first one when many
		/// is false. Returns null rather than an empty list when none are unmoved.
		/// </summary>
		public DivList BuildMovableDivList(bool many)
		{
			DivList retlist = new DivList();
			
			
			for (int i = 0; i < this.getDivList().Length; i++)
			{
				Div d = this.getDivList().GetItem(i);
				if (d.isMoved == false)
				{
					retlist.AddDiv(d);
					if (!many) break;
				}
			}
			
			if (retlist.Length < 1)
				return null;
			return retlist;
		}
		
		/// <summary>
		/// Stores a deep copy, so later changes to dl do not reach this army.
		/// </summary>
		public void setDivList(DivList dl)
		{
			this.divlist = new DivList(dl); 
			return;
		}
		
		public Point getFromPt()
		{
			return this.fromPt;
		}
		public void setFromPt(Point val)
		{
			this.fromPt = val;
			return;
		}
		
		public Point getToPt()
		{
			return this.toPt;
		}
		public void setToPt(Point val)
		{
			this.toPt = val;
			return;
		}
		
		public Bitmap getBitmap()
		{
			return this.armybitmap;
		}
		
		public int getId()
		{
			return this.id;
		}
		
		public DivList getDivList()
		{
			return this.divlist;
		}
	}
	
	
	/// <summary>
	/// Wraps a List&lt;Div&gt;; AddDiv caps it at 16 entries, while the copy constructor and
	/// TransferFrom add directly to the list.
	/// </summary>
	public class DivList
	{
		List<Div> divlist;
		public int Length
		{
			get { return divlist.Count; }
		}
		
		public DivList()
		{
			this.divlist = new List<Div>();
			return;
		}
		
		/// <summary>
		/// Each division is duplicated with Div.copy and added with List.Add, so the copy skips the
		/// 16-entry check.
		/// </summary>
		public DivList(DivList dl)
		{
			this.divlist = new List<Div>();
			for (int i = 0; i < dl.Length; i++)
			{
				this.divlist.Add(Div.copy(dl.GetItem(i))); // use the copy to make a deep copy
			}
			return;
		}
	
		/// <summary>
		/// Replaces the caller's list with one TINY bitmap per division, in list order, at 50%
		/// alpha for moved divisions and 100% for unmoved ones. An empty list leaves the caller
		/// with a new empty list.
		/// </summary>
		public void loadSml(ref List<Bitmap> smlPicList)
		{
			int i;
			Div d;
			Bitmap b = null;

			smlPicList = new List<Bitmap>();
			
			if (this.divlist == null || this.divlist.Count < 1) return;
			for (i = 0; i < this.divlist.Count; i++)
			{
				d = this.divlist[i];
				if (d.isMoved)
					ImageHolder.getDivBitmap(ref b, d.type, d.own, ImageHolder.ArmySize.TINY, ImageHolder.ArmyAlpha.ALPHA_50);
				else
					ImageHolder.getDivBitmap(ref b, d.type, d.own, ImageHolder.ArmySize.TINY, ImageHolder.ArmyAlpha.ALPHA_100);
				smlPicList.Add(b);
			}
			return;
		}
		
		public bool AddDiv(Div d)
		{
			if (this.divlist.Count >= 16) return false;
			this.divlist.Add(d);
			return true;
		}
		
		public Div GetItem(int idx)
		{
			return this.divlist[idx];
		}
		
		public string write(FileStream fs)
		{
			Utility.writeString(fs, "DIV\n");
			Utility.writeString(fs, "# own:id:type:chp:mhp\n");
			foreach(Div d in this.divlist)
			{
				d.write(fs);
			}
			Utility.writeString(fs, "ENDDIV\n");
			return null;
		}

		/// <summary>
		/// from is cleared afterwards so the same Div objects are not held by both lists.
		/// </summary>
		public void TransferFrom(DivList from)
		{
			for (int i = 0; i < from.Length; i++)
				this.divlist.Add(from.GetItem(i));
			from.Clear();
		}
		
		public bool areAllDivisionsMoved()
		{
			foreach (Div d in this.divlist)
			{
				if (d.isMoved == false)
					return false;
			}
			
			// Also true when the list is empty.
			return true;	// all movement points spent
		}
		
		/// <summary>
		/// With isMoved true only toXY is retargeted and fromXY keeps the origin; with false both
		/// collapse onto newXY, ending the move.
		/// </summary>
		public void MarkMoved(bool isMoved, Point newXY)
		{
			foreach (Div d in this.divlist)
			{
				if (isMoved) // only updates toXY
				{
					d.toXY = newXY;
				}
				else // update both
				{
					d.fromXY = newXY;
					d.toXY = d.fromXY;
				}
				d.isMoved = isMoved;
			}
			return;
		}
		
		public void MarkFought(bool isFought)
		{
			foreach (Div d in this.divlist)
			{
				d.isFought = isFought;
			}
			return;
		}
		
		public void Clear()
		{
			this.divlist.Clear();
			return;
		}
		
		public void Logit(MyLog.Level lvl)
		{
			MyLog.WriteLine("        DivList.Logit(): Length=" + this.Length, lvl);
			for (int i = 0; i < this.Length; i++)
			{
				MyLog.Write("        [" + i + "]: ", lvl);
				this.divlist[i].logit(lvl);
			}
			return;
		}
		
		public Div Find(int findid)
		{
			// List.Find gives the first division with that id, or null when none matches.
			return this.divlist.Find(delegate (Div a) { return a.id == findid; });
		}
		
		/// <summary>
		/// An out-of-range index makes RemoveAt throw ArgumentOutOfRangeException, which is caught
		/// and reported as false.
		/// </summary>
		public bool RemoveIdx(int idx)
		{
			try
			{
				this.divlist.RemoveAt(idx);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Starts from 0, so an empty list, or one whose strengths are all 0 or below, returns 0.
		/// </summary>
		public int strongestCombatValue()
		{
			int maxCombatValue, combatValue;
			
			maxCombatValue = 0;
			for (int i = 0; i < this.divlist.Count; i++)
			{
				Div d = this.divlist[i];
				combatValue = d.getStrength();
				if (combatValue > maxCombatValue)
				{
					maxCombatValue = combatValue;
				}
			}
			return maxCombatValue;
		}
		
		public int GetMovableDivCount()
		{
			int retval;
			int i;
			
			retval = 0;
			for (i = 0; i < this.divlist.Count; i++)
			{
				Div d = this.divlist[i];
				if (d.isMoved == false)
					retval++;
			}
			return retval;
		}
		
		/// <summary>
		/// Unlike Army.BuildMovableDivList, this returns an empty list rather than null when
		/// nothing is unmovable, and holds the same Div objects as this list.
		/// </summary>
		public DivList BuildMovableList()
		{
			DivList retlist = new DivList();
			Div d;
			for (int i = 0; i < this.divlist.Count; i++)
			{
				d = this.divlist[i];
				if (d.isMoved == false)
					retlist.AddDiv(d);
			}
			return retlist;
		}
		
		/// <summary>
		/// Returns an index, or -1 when no division is unmoved. First pass picks the unmoved
		/// division with the lowest strength among those with chp/mhp at least 0.75; ties keep the
		/// earliest. With chp 6 of mhp 8 (0.75) a division qualifies; 5 of 8 (0.625) does not.
		/// </summary>
		public int WeakestHealthy()
		{
			int leastStrength, curStrength;
			int retIdx;
			int i;
			
			// Starting ceiling for the search; a division with strength 100000 or more can never
			// be picked in the first pass.
			leastStrength = 100000;
			retIdx = -1;
			
			// first find the weakest one that is pretty much at full power
			for (i = 0; i < this.divlist.Count; i++)
			{
				Div d = this.divlist[i];
				curStrength = d.getStrength();
				double hpStatus = (double)(d.getChp()) / (double)(d.getMhp());
				if (hpStatus >= 0.75)
				{
					if (curStrength < leastStrength)
					{
						if (d.isMoved == false)
						{
							leastStrength = curStrength;
							retIdx = i;
						}
					}
				}
			}
			if (retIdx >= 0)
				return retIdx;
			
			// now, if all of the units were injured < 75% power, just return the STRONGEST unit
			retIdx = -1;
			// Second pass starts at 0 and uses a strict comparison, so only unmoved divisions with
			// strength above 0 can be returned.
			leastStrength = 0;
			for (i = 0; i < this.divlist.Count; i++)
			{
				Div d = this.divlist[i];
				curStrength = d.getStrength();
				
				if (curStrength > leastStrength)
				{
					if (d.isMoved == false)
					{
						leastStrength = curStrength;
						retIdx = i;
					}
				}
			}
			return retIdx;
		}
		
	}
}
