/*
 * Exposes the user's loyalty program data from UserGameData through two views. The read-only base
 * guards against missing data, answering false or -1 when LoyalityProgramData is null; the
 * editable subclass reads and writes the same fields with no such guard.
 */
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.LoyalityProgram
{
	public abstract class LoyalityProgramWrapperReadOnly
	{
		protected LoyalityProgramWrapperReadOnly(User user, UserWrapper wrapper)
		{
			GameData = user.GameData.MustBeUpdatable();
			User = wrapper;
		}

		protected UserGameData GameData;
		protected UserWrapper User;

		public bool HasData { get { return GameData.LoyalityProgramData != null; } }
		/// <summary>
		/// Days are 1-based: day 1 reads index 0, and days outside 1..Length return false instead
		/// of throwing.
		/// </summary>
		public bool DayWithPrize(int day) { return HasData && day <= GameData.LoyalityProgramData.DaysWithPrize.Length && day >= 1 && GameData.LoyalityProgramData.DaysWithPrize[day - 1]; }
		public int LoyalityDaysCount { get { return HasData ? GameData.LoyalityProgramData.DaysWithPrize.Length : -1; } }
		public int CurrentDay { get { return HasData ? GameData.LoyalityProgramData.CurrentLoyalityProgramDay : -1; } }        
	}

	public class LoyalityProgramWrapper : LoyalityProgramWrapperReadOnly
	{
		public LoyalityProgramWrapper(User user, UserWrapper wrapper) : base(user, wrapper)
		{
		}
		
		/// <summary>
		/// Day is 1-based and unchecked, so it must lie within 1..LoyalityDaysCount and the data
		/// must exist.
		/// </summary>
		public void SetDayPrize(int day, bool value) {GameData.LoyalityProgramData.DaysWithPrize[day-1] = value;  }
		/// <summary>
		/// Hides the base property and drops its HasData check, so LoyalityProgramData must be
		/// non-null here.
		/// </summary>
		public new int CurrentDay { get { return GameData.LoyalityProgramData.CurrentLoyalityProgramDay; } set { GameData.LoyalityProgramData.CurrentLoyalityProgramDay = value; } }
	}
}
