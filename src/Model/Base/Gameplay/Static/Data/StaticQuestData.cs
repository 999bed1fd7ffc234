using Assets.Model.Base.Common.Localization;
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data {
	/// <summary>
	/// Achievement texts keyed by quest id, plus the offer picture templates.
	/// </summary>
	public class StaticQuestData
	{
		/// <summary>
		/// Наименования достижений
		/// </summary>
		[Json.Json( ".t" )]
		public Dictionary<int, LocalizedText> AchievementQuestTitle;

		/// <summary>
		/// Критерии достижений
		/// </summary>
		[Json.Json( ".c" )]
		public Dictionary<int, LocalizedText> AchievementQuestCompletion;
 
		/// <summary>
		/// Дополнительное описание к достижению
		/// </summary>
		[Json.Json( ".d" )]
		public Dictionary<int, LocalizedText> AchievementQuestDescription;

		/// <summary>
		/// Соответствие приоритета и шаблона агрессивного ПП (~M~, ~A~, ~C~)
		/// </summary>
		[Json.Json( ".a" )]
		public Dictionary<int, string> AggressiveOfferPictureByPriority;
	}
}
