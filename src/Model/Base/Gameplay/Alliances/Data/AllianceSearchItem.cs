/*
 * A flat record for one alliance in search data, filled from short JSON keys: vacancies, academy
 * settings, language, rating position and value, required member level and a nested filter.
 * Language is nullable, so an absent value stays null.
 */
using Assets.Model.Base.Common.Settings;
using Json;

#pragma warning disable 414

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceSearchItem
	{
		[Json("i")]
		public long AllianceId;

		[Json("s")]
		public int SegmentId;

		[Json("f")]
		public int VacanciesCount;

		[Json("n")]
		public bool NewMembersEnabled;

		[Json("e")]
		public bool AcademyEnabled;

		[Json("v")]
		public int AcademyVacanciesCount;

		[Json("l")]
		public int AcademyMinUserLevel;

		[Json("a")]
		public Language? Language;

		[Json("r")]
		public int RatingPosition;

		[Json(".v")]
		public long RatingValue;

		[Json("g")]
		public int RequiredMemberLevel;

		[Json(".f")]
		public AllianceSearchItemFilter Filter;

		public AllianceSearchItem()
		{
		}
		
	}
}
