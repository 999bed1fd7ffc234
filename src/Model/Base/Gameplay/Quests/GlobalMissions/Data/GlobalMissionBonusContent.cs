/*
 * One bonus reward of a global mission, which can be resources, troops, experience, an item, a
 * drawing, an artifact or a sector skin. Its display properties pick the reward kind by checking
 * the fields in a fixed order, so when several are set the first match decides the count, name and
 * icon.
 */
#region

using System;
using System.Linq;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;

#endregion

namespace Assets.Model.Base.Gameplay.Quests.GlobalMissions.Data
{
	public class GlobalMissionBonusContent
	{
		/// <summary>
		/// Идентификатор бонуса.
		/// Зачем он нужен - вопрос. Пока назначен для проверки правильности проигрывания анимации.
		/// Под вопросом пока и использование в сравнениии бонусов в сервере, т.к. обновления GlobalMissionDataContainer
		/// проходят не только при достижении последней ступени Шкалы бонусов.
		/// </summary>
		public int BonusId;

		/// <summary>
		/// Количество ушей до следующего бонуса
		/// </summary>
		public long EarsToNext;

		/// <summary>
		/// Номер ступени бонуса, к которой относится этот бонус.
		/// </summary>
		public int BonusStep;

		public double Multiplier;
		public Resources Resources;
		public DrawingPart DrawingPart;
		public Troops.Troops Troops;
		public long Experience;
		public int ArtifactType;
		public int SectorSkinType;
		public int ConstructionWorkers;
		public ItemObject Item;

		#region Представление

		/// <summary>
		/// Checks Resources, then Troops, then Experience, then Item; the first one set decides the
		/// count, and each cast to int drops any fraction. Drawing, artifact and skin rewards count
		/// as 1.
		/// </summary>
		public int Count
		{
			get
			{
				if (Resources != null)
				{
					return (int)Resources.Capacity();
				}
				if (Troops != null)
				{
					return (int)Troops.Capacity(false);
				}
				if (Experience > 0)
				{
					return (int)Experience;
				}
				if (Item != null)
				{
					return Item.Count;
				}
				return 1;
			}
		}

		/// <summary>
		/// Count is scaled by Multiplier. A fraction of exactly one half is cut down instead of
		/// rounded, so Count 5 with Multiplier 1.5 gives 7.5 and then 7. Other values go through
		/// Math.Round.
		/// </summary>
		public double MultipliedCount
		{
			get
			{
				double count = Count * Multiplier;
				// Without this branch Math.Round would use banker's rounding, so 7.5 would become
				// 8 while 6.5 would become 6.
				if ((count - (int)count).Equals(0.5))
				{
					return Math.Truncate(count);
				}
				return Math.Round(count);
			}
		}

		/// <summary>
		/// DrawingPart, Troops and ArtifactType only record a unit type, and a later one overwrites
		/// an earlier one. The direct returns for experience, skin and item come first, so the type
		/// lookup runs only when none of them matched.
		/// </summary>
		public string Name
		{
			get
			{
				int? unitType = null;
				if (Resources != null)
				{
					return Resources.ToResourcesType().GetGenericName();
				}
				if (DrawingPart != null)
				{
					unitType = DrawingPart.TypeId;
				}
				if (Troops != null)
				{
					unitType = Troops.CountByType.Keys.First();
				}
				if (Experience > 0)
				{
					return Localization.Get("forms-common_experience");
				}
				if (ArtifactType > 0)
				{
					unitType = ArtifactType;
				}
				if (SectorSkinType > 0)
				{
					return StaticData.GetSectorSkinType(SectorSkinType).NameLocalized;
				}
				if (ConstructionWorkers > 0)
				{
					// ToString goes through Name, so it throws too for a worker-only bonus.
					throw new NotImplementedException("No localization for ConstructionWorkers");
				}
				if (Item != null)
				{
					return Item.Type.GraphicsInfo.Name.Value;
				}
				if (unitType != null)
				{
					return StaticData.GetObjectType((int)unitType).Name.Value;
				}
				return "Bonus";
			}
		}

		/// <summary>
		/// Follows the same order as Name but has no experience branch, so a bonus with only
		/// experience ends at the "icon_star_exp" fallback.
		/// </summary>
		public string Icon
		{
			get
			{
				int? unitType = null;
				if (Resources != null)
				{
					return Resources.ToResourcesType().GetIconName();
				}
				if (DrawingPart != null)
				{
					unitType = DrawingPart.TypeId;
				}
				if (Troops != null)
				{
					unitType = Troops.CountByType.Keys.First();
				}
				if (ArtifactType > 0)
				{
					unitType = ArtifactType;
				}
				if (SectorSkinType > 0)
				{
					return "skin_icon";
				}
				if (ConstructionWorkers > 0)
				{
					throw new NotImplementedException("No localization for ConstructionWorkers");
				}
				if (Item != null)
				{
					return "TDRu_hudIcons_items";
				}
				if (unitType != null)
				{
					return StaticData.GetObjectType((int)unitType).IconName;
				}
				return "icon_star_exp";
			}
		}

		/// <summary>
		/// Joins the display name with the raw Count, not MultipliedCount.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}({1})", Name, Count);
		}

		#endregion
	}
}
