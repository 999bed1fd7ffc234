using Json;

namespace Assets.Model.Base.Gameplay.Messages.Data
{
	/// <summary>
	/// Identity and read state of a message; RefUserId names the other party a report refers to,
	/// when there is one.
	/// </summary>
	public class MessageHeader
	{
		[JsonAttribute("i")]
		public long Id;
		[JsonAttribute("r")]
		public bool IsRead;
		[JsonAttribute("u")]
		public long? RefUserId;
		[JsonAttribute("v")]
		public long Revision;
	}
}
