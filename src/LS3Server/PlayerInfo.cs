/*
 * Plain data record for one player: identity, device and network details, progress and currency
 * values, status flags, and registration and last-login times.
 */
using System;

namespace LS3Server
{
	public class PlayerInfo
	{
		public int ID;
		public string Device;
		public string Name;
		public string Country;
		public int Sex;
		public string JobID;
		public int JobLevel;
		public float Money;
		public float Gold;
		public float TotalScore;
		public int Day;
		public int PlayedTime;
		public int Privileges;
		public string IP;
		public bool Cheat;
		public bool Online;
		public int Purchases;

		public DateTime RegistrationTime;
		public DateTime LastLoginTime;
	}
}
