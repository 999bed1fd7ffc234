/*
 * JSON-mapped data for server-wide messages: localized header and text, an image, an action to run
 * when the message is read, and discussion settings. ClientAction pairs an action type with
 * optional string and integer arguments.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Messages.Data
{
	public class GlobalMessage
	{
		[JsonAttribute("i")]
		public int Id;
		[JsonAttribute("k")]
		public GlobalMessageType Type;
		[JsonAttribute("h")]
		public Assets.Model.Base.Common.Localization.LocalizedText Header;
		[JsonAttribute("t")]
		public Assets.Model.Base.Common.Localization.LocalizedText Text;
		[JsonAttribute("p")]
		public string PathToImage;
		[JsonAttribute("b")]
		public bool BigImage;
		[JsonAttribute("a")]
		public ClientAction ActionOnRead;
		[JsonAttribute("d")]
		public DiscussionAction Discussion;
		[JsonAttribute(".t")]
		public DateTime? FromTime;
	}

	public class ClientAction
	{
		[JsonAttribute("t")]
		public ClientActionType Type;
		[JsonAttribute("s")]
		public string ArgStr;
		/// <summary>
		/// Nullable, so an action can leave out either integer argument.
		/// </summary>
		[JsonAttribute("i")]
		public int? ArgInt;
		[JsonAttribute("z")]
		public int? ArgInt2;
	}

	public class DiscussionAction
	{
		[JsonAttribute("e")]
		public bool Enabled;
		[JsonAttribute("u")]
		public string DiscussionLink;
		[JsonAttribute("l")]
		public int MinUserLevel;
	}
}
