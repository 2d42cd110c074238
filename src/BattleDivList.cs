/*
 * Keeps the ordered BattleDivs of a battle or screen and gives index-based access, lookup by
 * position, colour or id, and random enemy selection. Callers hold indexes into it, so RemoveIdx
 * shifting later entries is part of its contract.
 */
using System.Drawing;
using System.Collections.Generic;

namespace BattleMeister
{
	public class BattleDivList
	{
	    List<BattleDiv> divlist;

		public int Length
		{
			get { return divlist.Count; }
		}
		
		public BattleDivList()
		{
			divlist = new List<BattleDiv>();
		}

		/// <summary>
		/// The copy is shallow per unit: BattleDiv.copy is a MemberwiseClone, so each copy shares
		/// the original's Div and bitmap.
		/// </summary>
		public BattleDivList(BattleDivList dl)
		{
			divlist = new List<BattleDiv>();
			for (int i = 0; i < dl.Length; i ++)
			{
				divlist.Add(BattleDiv.copy(dl.GetItem(i)));
			}
		}

		public void Add(BattleDiv d)
		{
			divlist.Add(d);
		}
		
		public BattleDiv GetItem(int idx)
		{
			return divlist[idx];
		}
		
		public BattleDiv LocInList(Point p)
		{
			for (int i = 0;  i < Length;  i ++)
			{
				if (divlist[i].LocInUnit(p) == true)
					return divlist[i];
			}
			return null;
		}
		
		public int GetTarget(ImageHolder.ArmyColor ourside)
		{
			// which starts at 1–30 and is reduced once per active enemy, wrapping over the list.
			// With 3 enemies and which = 7, two full passes bring it to 1 and the first enemy of
			// the third pass is chosen.
			int which = 1 + Utility.random.Next(30);	// to give a unit multiple chances (improves targeting)
			int start = which;
			while (true)
			{
				for (int i = 0;  i < Length;  i ++)
				{
					BattleDiv bdiv = divlist[i];
					if (bdiv.GetActive() == true && bdiv.GetOwner() != ourside)
					{
						which --;
						if (which <= 0)
							return i;
					}
				}
				// A full pass with no decrement means no active enemy exists, so the method
				// returns -1 instead of looping forever.
				if (start == which)
					return -1;
			}
		}

		public int CountColor(ImageHolder.ArmyColor col)
		{
			int c = 0;
			for (int i = 0;  i < Length;  i ++)
				if (divlist[i].GetOwner() == col && divlist[i].GetActive() == true)
					c ++;
			return c;
		}

		public void Clear()
		{
			divlist.Clear();
		}
		
		public void Logit()
		{
			MyLog.WriteLine("    BattleDivList.Logit(): Length="+Length);
			for (int i = 0;  i < Length;  i ++)
			{
				MyLog.Write("    ["+i+"]: ");
				divlist[i].logit();
			}
		}
		
		public BattleDiv Find(int findid)
		{
			// List.Find returns null when no unit has that id.
			return this.divlist.Find(a => a.GetId() == findid);	// lambda
		}
		
		public void RemoveIdx(int idx)
		{
			this.divlist.RemoveAt(idx);
		}
		
		/// <summary>
		/// Returns 0 for an empty list, and inactive units are counted as well.
		/// </summary>
		public int strongestCombatValue()
		{
			int maxStrength = 0;
			for (int i = 0;  i < divlist.Count;  i ++)
			{
				int s;
				BattleDiv d = divlist[i];
				s = d.getStrength();
				if (s > maxStrength)
					maxStrength = s;
			}
			
			return maxStrength;
		}
	}
}
