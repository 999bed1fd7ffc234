/*
 * Requests user notes from the game server under the command name GetUserNotes, by numeric ids or
 * by social ids, one kind per command; on success the returned notes go to
 * AppModel.UserNotes.Update.
 */
namespace Assets.Model.Base.Gameplay.Users.Notes {
	using System.Collections.Generic;
	using Assets.Model.Base.Network.GameServer;
	using Json;

	public class UserGetNotesCmd : GameCmd<UserGetNotesCmd.Input, UserGetNotesCmd.Output> {
		public UserGetNotesCmd(IEnumerable<long> userIds) {
			Init("GetUserNotes", new Input {
				UserIds = userIds
			});
		}
		public UserGetNotesCmd(IEnumerable<string> userSocialIds) {
			Init("GetUserNotes", new Input {
				UserSocialIds = userSocialIds
			});
		}

		protected override void OnOk(Output result) {
			// A missing result or note list leaves the stored notes untouched.
			if ((result != null) && (result.Notes != null)) {
				AppModel.UserNotes.Update(result.Notes);
			}
		}

		public class Input {
			[Json("u")] public IEnumerable<long> UserIds;
			[Json("s")] public IEnumerable<string> UserSocialIds;
		}

		public class Output {
			[Json("z")]
			public List<UserNote> Notes;
		}
	}
}
