/*
 * Plain record of one chat message: text, styling, time, sender, channel number and server flag.
 */
using System;

namespace LS3ServerLib
{
	public class ChatMessage
	{
		public int ID;
		public string Text;
		public string Prefix;
		public string ColorHEX;
		public DateTime Time;
		public int PlayerID;
		public string PlayerName;
		public int Channel;
		public bool ServerMessage;
	}
}
