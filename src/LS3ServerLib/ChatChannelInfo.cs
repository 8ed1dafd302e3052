/*
 * Holds a chat channel's ID and name; channels default to public.
 */
namespace LS3ServerLib
{
	public class ChatChannelInfo
	{
		public int ID;
		public string Name;
		public bool IsPublic;

		public ChatChannelInfo(int ID, string name, bool isPublic = true)
		{
			this.ID = ID;
			this.Name = name;
			this.IsPublic = isPublic;
		}
	}
}
