/*
 * Declares the open-treasure-box command, which sends a box id and a prototype id and gets back
 * whether this was the first try and a discount percentage.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Quests
{
	public class OpenTreasureBoxCmd : UserEditCmd<OpenTreasureBoxCmd.Input, OpenTreasureBoxCmd.Output>
	{
		public OpenTreasureBoxCmd(int boxId, int prototypeId)
		{
			EventCategory = EventCategory.Quests;
			Init("OpenTreasureBox", new Input { BoxId = boxId, PrototypeId = prototypeId });
		}

		public class Input
		{
			/// <summary>
			/// These one-letter JSON keys are the serialized field names, so renaming them changes
			/// the payload.
			/// </summary>
			[JsonAttribute("b")]
			public int BoxId;
			
			[JsonAttribute("p")]
			public int PrototypeId;
		}

		public class Output
		{
			[JsonAttribute("s")]
			public bool IsFirstTry;

			[JsonAttribute("d")]
			public int DiscountPercentage;
		}
	}
}
