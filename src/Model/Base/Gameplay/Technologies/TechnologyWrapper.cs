/*
 * Keeps a user's researched technologies and answers questions about them: lookup by type,
 * research in progress, drawing requirements, prerequisite chains, drawing-part sell prices, quest
 * progress and the troop stat bonuses they grant. Lookups read the shared TechnologyCenter list
 * and fall back to the user's buying state for types not yet in it. Prerequisite and drawing
 * queries walk static type data recursively. TechnologyWrapper adds mutation, and each Add or
 * Remove raises OnChanged, which is also the one update event reported to effect consumers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Technologies
{
	public abstract class TechnologyWrapperReadOnly : IEntityEffectsProducer
	{
		/// <summary>
		/// Shared researched-technology state, read by every query here and changed only through
		/// TechnologyWrapper.
		/// </summary>
		protected readonly TechnologyCenter Data;
		public readonly UserEvent<SceneObject> OnChanged = new UserEvent<SceneObject>("Technologies.OnChanged");
		protected UserWrapper User;

		protected TechnologyWrapperReadOnly(User user, UserWrapper wrapper)
		{
			// The game data comes from the User, while buying and worker queries go through the
			// UserWrapper.
			Data = UpdatableUtils.MustBeUpdatable(user.GameData.TechnologyCenter);
			User = wrapper;
		}

		public SceneObject this[int typeId]
		{
			get
			{
				// A researched technology wins; otherwise, when buying state exists, the type's
				// pending buying object is returned, so callers may get an object not in the
				// researched list.
				var so = Data.ReasearchedTechnologies.Find(t => t.TypeId == typeId);
				if (so == null && User.Buying != null)
					return User.Buying.GetBuyingObject(StaticData.GetObjectType(typeId));
				return so;
			}
		}

		public IEnumerable<SceneObject> Get()
		{
			return Data.ReasearchedTechnologies != null ? Data.ReasearchedTechnologies.AsReadOnly() : Enumerable.Empty<SceneObject>();
		}

		public int TechnologiesInProgress
		{
			// Counts only entries whose ConstructionInfo reports IsInProgress; entries without
			// ConstructionInfo are not counted.
			get { return Data.ReasearchedTechnologies.Count(t => t.ConstructionInfo != null && t.ConstructionInfo.IsInProgress); }
		}

		public List<SceneObject> ResearchingTechnologies
		{
			get
			{
				return Data.ReasearchedTechnologies.Where(t => t.ConstructionInfo != null && t.ConstructionInfo.IsInProgress)
					.ToList();
			}
		}

		/// <summary>
		/// The first technology under research, or null when none is.
		/// </summary>
		public SceneObject ResearchingTechnology
		{
			get { return ResearchingTechnologies.FirstOrDefault(); }
		}

		private static readonly Resources MinSellPrice = new Resources(0, 20, 20, 20, 0, 0, 0);
		private static readonly Resources MaxSellPrice = new Resources(0, double.MaxValue, double.MaxValue, double.MaxValue, 0, 0, 0);
		/// <summary>
		/// True only for a technology type with saleable info where at least one required object
		/// type has drawing info whose drawings are not included.
		/// </summary>
		public bool TechnologyRequiresDrawings(SceneObjectType objectType)
		{
			if (objectType.TechnologyInfo == null || objectType.SaleableInfo == null)
				return false;

			foreach (var ro in objectType.SaleableInfo.GetRequiredObjectses())
			{
				var sot = StaticData.GetObjectType(ro.TypeId);
				if (sot.DrawingInfo != null && !sot.DrawingInfo.DrawingsIncluded)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Goes through the indexer, so a pending buying object counts when its Level reaches the
		/// requested level.
		/// </summary>
		public bool HasActiveTechnology(int typeId, int level = 1)
		{
			var technology = this[typeId];
			if (technology == null)
				return false;
			return technology.Level >= level;
		}

		/// <summary>
		/// Finds the frontier: unlearned technologies that need drawings, excluding any whose
		/// prerequisite chain still holds an unlearned technology that also needs drawings.
		/// </summary>
		public SceneObjectType[] GetNearestUnlearnedTechnologiesWithDrawings()
		{
			var list = new List<SceneObjectType>();
			foreach (var type in StaticData.Current.SceneObjectTypes.Where(t => t.TechnologyInfo != null && !HasActiveTechnology(t.Id) && TechnologyRequiresDrawings(t)))
			{
				if (GetPrecedingTechnologies(type).Any(pt => !HasActiveTechnology(pt.Id) && TechnologyRequiresDrawings(pt)))
					continue;

				list.Add(type);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Scales the sector's hourly mining by the drawing's coefficient and bounds it between
		/// MinSellPrice and MaxSellPrice. Returns empty Resources when the part has no drawing
		/// type.
		/// </summary>
		public Resources GetDrawingPartSellPrice(UserReadContext user, int partId)
		{
			var drawType = StaticData.GetDrawingForTechnology(partId);
			if (drawType == null)
				return new Resources();
			var sectorKoeff = drawType.DrawingInfo.MiningPerHourSellKoeff;
			var sector = NEventBase.CalculateSectorResources(user, user.Normalization.Time, false);
			var resources = Resources.Scale(sector.MiningPerHour, sectorKoeff);
			resources.Threshold(MinSellPrice, MaxSellPrice);
			// Money is set after thresholding, to the smaller of Uranium and Titanite, so the
			// bounds are not applied to it.
			resources.Money = Math.Min(resources.Uranium, resources.Titanite);
			return resources;
		}

		/// <summary>
		/// Depth-first and recursive, so a technology reached through two paths appears twice. The
		/// argument must have SaleableInfo.
		/// </summary>
		public List<SceneObjectType> GetPrecedingTechnologies(SceneObjectType sceneObjectType)
		{
			var list = new List<SceneObjectType>();
			// Uses the type-wide required objects when no level lists any; otherwise only the
			// first level's list is used.
			var objList = (sceneObjectType.SaleableInfo.LevelInfos.All(li => li.RequiredObjects == null)
				? sceneObjectType.SaleableInfo.RequiredObjects
				: sceneObjectType.SaleableInfo.LevelInfos[0].RequiredObjects);
			foreach (var sot in objList)
			{
				var t = StaticData.GetObjectType(sot.TypeId);
				if (t.TechnologyInfo != null && t.SaleableInfo != null)
				{
					list.Add(t);
					list.AddRange(GetPrecedingTechnologies(t));
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the quest's technology only while it is being researched toward the quest level:
		/// for a target level of 3 it must currently be level 2 with construction in progress.
		/// </summary>
		public SceneObject GetRequiredTechologyInProgress(QuestCompletion completion)
		{
			if (completion.ByTechnology == null)
				return null;

			var techno = this[completion.ByTechnology.SotId];
			if (techno == null || techno.Level != completion.ByTechnology.Level - 1 || techno.ConstructionInfo == null || !techno.ConstructionInfo.IsInProgress)
				return null;

			return techno;
		}

		public bool CheckTechnologyInProgress()
		{
			// True when in-progress research has filled every regular researcher slot, for example
			// 2 running with 2 researchers.
			return TechnologiesInProgress >= User.Workers.RegularResearchersCount;
		}

		/// <summary>
		/// The outputs are set to defaults first, so every early return leaves progress 0, an empty
		/// description and a null time. The technology's ConstructionInfo must not be null.
		/// </summary>
		public void GetTechnologyQuestImplProgress(QuestCompletion completion, SceneObject technolotyInProgress, out float progress, out string description, out double? totalLeftSeconds)
		{
			progress = 0;
			description = string.Empty;
			totalLeftSeconds = null;

			if (completion.ByTechnology == null)
				return;

			if (technolotyInProgress == null || !technolotyInProgress.ConstructionInfo.Progress.HasValue || !technolotyInProgress.ConstructionInfo.LeftTime.HasValue)
				return;

			// Converts a percentage to a fraction: 45 becomes 0.45.
			progress = technolotyInProgress.ConstructionInfo.Progress.Value / 100f;
			var leftTime = technolotyInProgress.ConstructionInfo.LeftTime.Value;
			// One second or less remaining shows no text rather than a near-zero duration.
			description = leftTime.TotalSeconds > 1
				? DateFormatHelper.GetDateTimeString(leftTime, DateFormatModes.Full, true, false, false)
				: string.Empty;
			totalLeftSeconds = technolotyInProgress.ConstructionInfo.LeftTime.Value.TotalSeconds;
		}
		public void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo)
		{
			// Only scene-object events are reported, and OnChanged is the only one.
			events = null;
			eventsSo = new List<UserEvent<SceneObject>>
			{
				OnChanged
			};
		}

		/// <summary>
		/// Only troop battle stats get technology effects; for every other stat null is returned,
		/// not an empty list.
		/// </summary>
		public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, SceneObjectType sot)
		{
			switch (stat)
			{
				case EntityStatKindId.TroopsIntelligence:
				case EntityStatKindId.TroopsDefenseAvg:
				case EntityStatKindId.TroopsDefenseInfantry:
				case EntityStatKindId.TroopsDefenseArmoured:
				case EntityStatKindId.TroopsDefenseArtillery:
				case EntityStatKindId.TroopsDefenseAerospace:
				case EntityStatKindId.TroopsAttack:
					return ProduceTroopBattleStatEffects(stat, sot);
				default:
					return null;
			}
		}

		public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat)
		{
			return null;
		}

		/// <summary>
		/// Builds one effect per researched technology that gives a nonzero bonus for this troop
		/// type at its current level. Levels of 0, or levels beyond the defined level infos, are
		/// skipped.
		/// </summary>
		private List<EntityStatEffect> ProduceTroopBattleStatEffects(EntityStatKindId stat, SceneObjectType sot)
		{
			var typeId = sot.Id;
			var res = new List<EntityStatEffect>();

			foreach (var technology in Data.ReasearchedTechnologies)
			{
				var level = technology.Level;
				if (level == 0 || technology.Type.TechnologyInfo.LevelInfos.Length < level)
					continue;

				var levelInfo = technology.Type.TechnologyInfo.GetLevelInfo(level);
				int bonus;
				if (!TryGetBonusValue(stat, levelInfo, typeId, out bonus))
					continue;
				if (bonus == 0)
					continue;
				res.Add(new EntityStatEffect
				{
					Source = EffectSourceKindId.Technology,
					SourceTypeId = technology.TypeId,
					Value = bonus,
				});
			}
			return res;
		}

		private bool TryGetBonusValue(EntityStatKindId stat, TechnologyLevelInfo levelInfo, int typeId, out int bonus)
		{
			bonus = 0;
			// A general TroopsBonus table, when present, overrides the per-stat tables, and a
			// troop type missing from it gives no bonus.
			if (levelInfo.TroopsBonus != null)
			{
				if (!levelInfo.TroopsBonus.TryGetValue(typeId, out bonus))
					return false;
			}
			else
			{
				// Each per-stat table is checked only for its stat; when a table is null the bonus
				// stays 0, and the method returns false.
				switch (stat)
				{
					case EntityStatKindId.TroopsAttack:
						if (levelInfo.TroopsAttackBonus != null && !levelInfo.TroopsAttackBonus.TryGetValue(typeId, out bonus))
							return false;
						break;
					case EntityStatKindId.TroopsDefenseInfantry:
					case EntityStatKindId.TroopsDefenseArmoured:
					case EntityStatKindId.TroopsDefenseArtillery:
					case EntityStatKindId.TroopsDefenseAerospace:
					case EntityStatKindId.TroopsDefenseAvg:
						if (levelInfo.TroopsDefBonus != null && !levelInfo.TroopsDefBonus.TryGetValue(typeId, out bonus))
							return false;
						break;
					case EntityStatKindId.TroopsIntelligence:
						if (levelInfo.TroopsReconBonus != null && !levelInfo.TroopsReconBonus.TryGetValue(typeId, out bonus))
							return false;
						break;
				}
			}
			return bonus != 0;
		}
	}

    #region Wrappers

    public class TechnologyWrapper : TechnologyWrapperReadOnly
    {
        public TechnologyWrapper(User user, UserWrapper wrapper)
            : base(user, wrapper)
        {
        }

        /// <summary>
        /// Appends without a duplicate check, then raises OnChanged with the added object.
        /// </summary>
        public void Add(SceneObject technology)
        {
            Data.ReasearchedTechnologies.Add(technology);
            OnChanged.Enqueue(technology);
        }

        public void Remove(SceneObject technology)
        {
            // Removes every entry of the same type, not only this instance, so duplicates by type
            // all go.
            Data.ReasearchedTechnologies.RemoveAll(t => t.TypeId == technology.TypeId);
            OnChanged.Enqueue(technology);
        }
    }

    #endregion
}
