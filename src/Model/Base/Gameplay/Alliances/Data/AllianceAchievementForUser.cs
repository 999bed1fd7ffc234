/*
 * One user's progress on a single alliance achievement type, with a merge method, a content hash,
 * and helpers that test the level against the bonus level.
 */
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceAchievementForUser : IUpdatable<AllianceAchievementForUser>
	{
		[JsonAttribute("i")]
		public AllianceAchievementTypeId TypeId;
		[JsonAttribute("l")]
		public long CompletedAllianceId;
		[JsonAttribute("c")]
		public int Level;
		[JsonAttribute("b")]
		public int BonusAppliedLevel;
		[JsonAttribute("a")]
		public bool Active;

		/// <summary>
		/// TypeId is not copied, so the entry keeps its type and takes only the progress fields
		/// from other.
		/// </summary>
		public void Update(UserEditContext user, AllianceAchievementForUser other)
		{
			CompletedAllianceId = other.CompletedAllianceId;
			Level = other.Level;
			BonusAppliedLevel = other.BonusAppliedLevel;
			Active = other.Active;
		}

		/// <summary>
		/// Mixes TypeId, Level, BonusAppliedLevel, Active and CompletedAllianceId with
		/// multiply-by-397 and XOR. The unchecked block lets the products wrap instead of throwing.
		/// For example, TypeId 2 and Level 1 give (2*397)^1 = 795 after the first step.
		/// </summary>
		public int CalcHash()
		{
			int hashCode = (int)TypeId;
			unchecked
			{
				hashCode = (hashCode * 397) ^ Level;
				hashCode = (hashCode * 397) ^ BonusAppliedLevel;
				hashCode = (hashCode * 397) ^ Active.GetHashCode();
				hashCode = (hashCode * 397) ^ CompletedAllianceId.GetHashCode();
			}
			return hashCode;
		}

		public bool HasLevel()
		{
			return Level > 0;
		}

		/// <summary>
		/// For example, Level 3 with BonusAppliedLevel 2 gives true. Level 0 gives false whatever
		/// the applied level is.
		/// </summary>
		public bool BonusNotApplied
		{
			get { return Level > 0 && BonusAppliedLevel < Level ; }
		}
	}
}
