/*
 * Command that sets the player's full name and mobile game center id in the raw social data and
 * updates the name in user notes; with no PreEdit, nothing changes locally until Edit runs.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.SectorScene {
public class SetPlayerInfoCmd : UserEditCmd<SetPlayerInfoCmd.Input, Void> {
	public SetPlayerInfoCmd(string name, string gameCenterId) {
		Init("SetPlayerInfo", new Input {
			FullName = name, GameCenterId = gameCenterId
		});
	}

	/// <summary>
	/// Null or empty names are rejected; the game center id is not checked.
	/// </summary>
	protected override void Validate(UserReadContext user, Input input) {
		if (string.IsNullOrEmpty(input.FullName)) {
			throw new ClientLogicException(ErrorCode.Sector_InvalidName, "Invalid sector name");
		}
	}

	protected override void Edit(UserEditContext user, Input input, Void output) {
		user.RawSocialData.FullName = input.FullName;
		user.RawSocialData.GameCenterIdMobile = input.GameCenterId;
		AppModel.UserNotes.UpdateUserName(user.Id, input.FullName);
	}

	public class Input {
		[JsonAttribute("n")] public string FullName;

		[JsonAttribute("g")] public string GameCenterId;
	}
}
}
