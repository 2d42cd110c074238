/*
 * Holds one side's game state (army color, name, owner character, image, money, per-turn income),
 * with helpers to log it, shallow-copy it, change its funds and write it as one colon-separated
 * "p:" record.
 */
using System;
using System.IO;

namespace BattleMeister
{
	public class Player
	{
		public ImageHolder.ArmyColor side;
		public String name;
		public char owner;
		public String image;
		public int money;
		public int turnIncome;

		public Player(ImageHolder.ArmyColor side, string name, char owner, string image, int money)
		{
			this.side = side;
			this.owner = owner;
			this.name = name;
			this.image = image;
			this.money = money;
		}
		
		public void logit(MyLog.Level lvl)
		{
			MyLog.WriteLine("Player '" + side + "', name='" + name + "', owner='" + owner + "', image='" + image + "', money=" + money, lvl);
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the copy's money and income change
		/// independently of the source.
		/// </summary>
		public static Player copy(Player a)
		{
			return (Player)a.MemberwiseClone();
		}

		public void AdjustMoney(int amt)
		{
			money += amt;
		}

		public void SetIncome(int amt)
		{
			turnIncome = amt;
		}
		
        /// <summary>
        /// Writes color letter, name, owner, image and money in that order; turnIncome is not
        /// written.
        /// </summary>
        public bool write(FileStream  fs)
        {
            return Utility.writeString(fs, "p:"+Utility.ColorToColorLetter(side)+":"+name+":"+owner+":"+image+":"+money);
        }
	}
}
