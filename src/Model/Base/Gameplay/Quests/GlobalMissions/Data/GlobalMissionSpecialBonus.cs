/*
 * A special bonus groups several bonus contents under an optional title key. Its distance and
 * fallback name come from the first content.
 */
#region

using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;

#endregion

namespace Assets.Model.Base.Gameplay.Quests.GlobalMissions.Data
{
	/// <summary>
	/// Специальные бонусы. Приходят как часть содержимого бонуса
	/// </summary>
	public class GlobalMissionSpecialBonus
	{
		public int BonusId;

		public string TitleKey;

		public List<GlobalMissionBonusContent> Content;

		/// <summary>
		/// An empty Content list gives 0.
		/// </summary>
		public long EarsToNext
		{
			get
			{
				return Content.Count > 0 ? Content[0].EarsToNext : 0;
			}
		}

		/// <summary>
		/// A non-empty TitleKey takes priority. Otherwise the name is the plural troop-kind name of
		/// the first content, and an empty string is returned when there are no troops or no kind.
		/// </summary>
		public string Name
		{
			get
			{
				if (!string.IsNullOrEmpty(TitleKey))
				{
					return Localization.Get(TitleKey);
				}

				if (Content.Count > 0 && Content[0].Troops != null)
				{
					var unitKind = Content[0].Troops.GetKindId();
					if (unitKind != null)
					{
						return ((TroopsKindId)unitKind).GetNameMultiple();
					}
				}
				return string.Empty;
			}
		}
	}
}
