/*
 * Mirrors the user's level, experience and resources from a newer UserAccount. Experience and
 * level-change events are raised only when those values actually differ.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Users.Data
{
	public class UserAccount : IUpdatable<UserAccount>
	{
		[JsonAttribute("l")]
		public int Level;

		[JsonAttribute("r")]
		public Resources Resources;

		[JsonAttribute("x")]
		public long Experience;

		public UserAccount()
		{
		}

		public void Update(UserEditContext user, UserAccount other)
		{
			Resources = other.Resources;

			// This is captured before Level is overwritten, so OldLevel records the level held
			// before this update.
			var prevLevel = Level;
			var isExpChanged = UpdatableUtils.Update(ref Experience, other.Experience);
			var isLevelChanged = UpdatableUtils.Update(ref Level, other.Level);

			if (isExpChanged || isLevelChanged)
			{
				user.Experience.OnChanged.Enqueue();
			}

			if (isLevelChanged)
			{
				// A level change also fires the general experience event above, so listeners of
				// either event see it.
				AppModel.UserNotes.UpdateLevel(user.Id, Level);
				user.Experience.OldLevel = prevLevel;
				user.Experience.OnLevelChanged.Enqueue();
			}
		}

		public int CalcHash()
		{
			var hash = Level;
			hash = hash * 397 ^ (Resources != null ? Resources.GetHashCode() : 0);
			hash = hash * 397 ^ Experience.GetHashCode();
			return hash;
		}
	}
}
