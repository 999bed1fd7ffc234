/*
 * Sends the "SetNotAutoHide" user-edit command, tagged with the Settings analytics category,
 * carrying a list of troop kinds. Its Edit step stores that list on the user's sector as
 * TroopsKindIdsNotAutoHide.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class SetNotAutoHideCmd : UserEditCmd<SetNotAutoHideCmd.Input, Void>
	{
		public SetNotAutoHideCmd(List<TroopsKindId> troopsKindIds)
		{
			EventCategory = EventCategory.Settings;
			Init("SetNotAutoHide", new Input { TroopsKindIdsNotAutoHide = troopsKindIds });
		}

		protected override void Edit(UserEditContext user, Input input, Void output)
		{
			user.Sector.TroopsKindIdsNotAutoHide = input.TroopsKindIdsNotAutoHide;
		}

		public class Input
		{
			/// <summary>
			/// Serialized under the JSON key "a".
			/// </summary>
			[Json("a")]
			public List<TroopsKindId> TroopsKindIdsNotAutoHide;
		}
	}
}
