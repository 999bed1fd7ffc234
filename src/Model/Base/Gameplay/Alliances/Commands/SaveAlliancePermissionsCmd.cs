/*
 * Sends a map from rank to permission value to the server and, after success, applies the same
 * dictionary to the local alliance permissions.
 */
using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class SaveAlliancePermissionsCmd : AllianceCmd<SaveAlliancePermissionsCmd.Input>
	{
		private readonly Input _input;
		public class Input
		{
			[JsonAttribute("p")]
			public Dictionary<int, int> PermissionByRank;
		}

		public SaveAlliancePermissionsCmd(Dictionary<int, int> permissions)
		{
			// Assigns _input inside the Init argument, so OnOkPartial later applies the same
			// dictionary instance that the caller passed in and that was sent.
			Init("Alliance.SavePermissions", _input = new Input { PermissionByRank = permissions, });
		}

		protected override void OnOkPartial()
		{
			using (var userCtx = AppModel.EditUser())
				userCtx.Alliance.Permissions.SetPermissions(_input.PermissionByRank);
		}
	}
}
