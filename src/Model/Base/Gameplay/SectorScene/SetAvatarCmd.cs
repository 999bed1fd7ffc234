/*
 * Command that changes the player's avatar: PreEdit applies the new avatar at once, saves the old
 * one for Undo, refreshes the user note and raises OnUserInfoChanged, so Undo relies on PreEdit
 * having run first. Edit does nothing, and a full user refresh only rewrites the note.
 */
using Json;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.SectorScene {
public class SetAvatarCmd : UserEditCmd<SetAvatarCmd.Input, Void> {
	private string _prevAvatar;

	public SetAvatarCmd(string avatar) {
		EventCategory = EventCategory.Profile;
		Init("SetAvatar", new Input {
			AvatarName = avatar
		});
	}

	protected override void PreEdit(UserEditContext user, Input input) {
		_prevAvatar = user.Sector.Avatar;
		user.Sector.Avatar = input.AvatarName;
		UpdateNote(user, input.AvatarName);
		user.Sector.OnUserInfoChanged.Enqueue();
	}

	protected override void Edit(UserEditContext user, Input input, Void output) {
	}

	protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Void output) {
		UpdateNote(user, input.AvatarName);
	}

	protected override bool Undo(UserEditContext user, Input input) {
		user.Sector.Avatar = _prevAvatar;
		UpdateNote(user, _prevAvatar);
		user.Sector.OnUserInfoChanged.Enqueue();

		return false;
	}

	/// <summary>
	/// The note pairs the sector's current name with the given avatar.
	/// </summary>
	private static void UpdateNote(UserReadContext user, string avatar) {
		AppModel.UserNotes.Update(user.Id, user.Sector.Name, avatar);
	}


	public class Input {
		/// <summary>
		/// The avatar travels under the JSON key "a".
		/// </summary>
		[JsonAttribute("a")] public string AvatarName;
	}
}
}
