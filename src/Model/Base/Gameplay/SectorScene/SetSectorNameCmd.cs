/*
 * Command that renames the sector: Validate rejects bad names, PreEdit applies the new name and
 * updates the user note at once while keeping the old name, and Undo puts the old name back in
 * both places.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.SectorScene {
public class SetSectorNameCmd : UserEditCmd<string, Void> {
	private string _oldName;

	public SetSectorNameCmd(string name) {
		EventCategory = EventCategory.Profile;
		Init("SetSectorName", name);
	}

	/// <summary>
	/// A name must be non-empty, at most 16 characters and free of "#" and "№"; e.g. a 17-character
	/// name fails.
	/// </summary>
	protected override void Validate(UserReadContext user, string name) {
		if (string.IsNullOrEmpty(name)) {
			throw new ClientLogicException(ErrorCode.Sector_InvalidName, "Invalid sector name");
		}
		if (name.Length > 16) {
			throw new ClientLogicException(ErrorCode.Sector_InvalidName, "Invalid sector name");
		}
		if (name.Contains("#") || name.Contains("№")) {
			throw new ClientLogicException(ErrorCode.Sector_InvalidName, "Invalid sector name");
		}
	}

	protected override void PreEdit(UserEditContext user, string name) {
		_oldName = user.Sector.Name;
		user.Sector.Name = name;
		AppModel.UserNotes.Update(user.Id, name, user.Sector.Avatar);
	}

	protected override bool Undo(UserEditContext user, string name) {
		user.Sector.Name = _oldName;
		AppModel.UserNotes.Update(user.Id, _oldName, user.Sector.Avatar);

		return false;
	}

	public class Output {
		public bool InvalidName;
	}
}
}
