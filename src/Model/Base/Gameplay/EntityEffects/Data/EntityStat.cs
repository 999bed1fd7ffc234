/*
 * Holds one stat of an entity and turns it into the numbers and text the UI shows. EntityStat
 * keeps a base value, a bonus multiplier, optional base resources and a list of effects (its own,
 * plus those of one optional ancestor). It sums the percentages of active or inactive effects on
 * demand and caches the corrected sums until Invalidate clears them. GetValue,
 * GetConstructionTimeValue, GetValueResources and the text methods all build on that sum, while
 * Cache can override the results with figures taken from the user. EntityStatEffect is one
 * serialized effect and describes itself by source, and the extension maps defense stat kinds to
 * troop groups.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.Model.Base.Gameplay.Quests.DailyEvents.Data;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Units;
using Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Assets.Model.Base.Gameplay.EntityEffects.Data
{
	public class EntityStat : ICloneable
	{
		public EntityStatKindId StatKindId { get; private set; }
		public bool BonusDirectionPositive { get; private set; }

		public bool IgnoreEffects { get; private set; }
		/// <summary>
		/// AppliedEffects appends only this stat's BaseEffects, not its ancestor's AppliedEffects,
		/// so only one level of ancestry is followed.
		/// </summary>
		public EntityStat EffectsAncestor { get; private set; }

		public List<EntityStatEffect> BaseEffects { get; set; }

		public IEnumerable<EntityStatEffect> AppliedEffects
		{
			get { return EffectsAncestor == null ? BaseEffects : BaseEffects.Concat(EffectsAncestor.BaseEffects); }
		}

		private static EntityStat _empty;

		public static EntityStat Empty
		{
			// Lazily created shared instance of kind None, with zero base value, zero multiplier
			// and an empty effect list, so GetValue returns 0 and AwaitingRecalculation is false.
			get { return _empty ?? (_empty = new EntityStat(EntityStatKindId.None, 0, 0, null, true, true) { BaseEffects = new List<EntityStatEffect>() }); }
		}

		public bool AwaitingRecalculation
		{
			// A null BaseEffects is the marker that Invalidate has run and that the effects must
			// be rebuilt before any sum is read.
			get { return BaseEffects == null; }
		}

		public bool IsEmpty
		{
			get { return StatKindId == EntityStatKindId.None; }
		}

		public void Invalidate()
		{
			//cache is now invalid
			BaseEffects = null;
			// Only the lazily summed bonuses are cleared here; values written by Cache
			// (_valueWithActiveEffects, _bonusValueActiveEffects) survive Invalidate.
			_bonusFromEffectsActive = null;
			_bonusFromEffectsInactive = null;
		}

		public void CacheAncestorsEffectsToBase()
		{
			// Copies the ancestor's effects into this stat's own list and then detaches the
			// ancestor, so later reads no longer depend on the ancestor's list. It needs
			// BaseEffects to be non-null when called.
			BaseEffects = AppliedEffects.ToList();
			EffectsAncestor = null;
		}

		/// <summary>
		/// Any activation value other than Active or Inactive yields 0.
		/// </summary>
		public double GetBonusFromEffects(EntityEffectsManager.StatEffectsByActivation statEffectActivity, bool correctEffects = true)
		{
			switch (statEffectActivity)
			{
				case EntityEffectsManager.StatEffectsByActivation.Active:
					return GetBonusFromEffectsActive(correctEffects);
				case EntityEffectsManager.StatEffectsByActivation.Inactive:
					return GetBonusFromEffectsInactive(correctEffects);
				default:
					return 0;
			}
		}

		private double GetBonusFromEffectsActive(bool correctEffects)
		{
			// Only the corrected sum is cached. An uncorrected read is summed on every call.
			if (!correctEffects)
			{
				return AppliedEffects.Sum(e => e.IsActive ? GetEffectValue(e, false) : 0);
			}
			if (_bonusFromEffectsActive == null)
			{
				_bonusFromEffectsActive = AppliedEffects.Sum(e => e.IsActive ? GetEffectValue(e, correctEffects) : 0);
			}
			return _bonusFromEffectsActive.Value;
		}

		private double GetBonusFromEffectsInactive(bool correctEffects)
		{
			if (!correctEffects)
			{
				// Mirrors the active case: only inactive effects are summed, and only the
				// corrected sum is cached, in its own field.
				return AppliedEffects.Sum(e => e.IsActive ? 0 : GetEffectValue(e, false));
			}
			if (_bonusFromEffectsInactive == null)
			{
				_bonusFromEffectsInactive = AppliedEffects.Sum(e => e.IsActive ? 0 : GetEffectValue(e, correctEffects));
			}
			return _bonusFromEffectsInactive.Value;
		}

		private double GetEffectValue(EntityStatEffect entityStatEffect, bool isCorrected)
		{
			if (!isCorrected)
			{
				return entityStatEffect.ValueInPercent;
			}
			// Defense effects from hero sources use the stored Value here. This skips any
			// division by 100 in ValueInPercent, so a Value of 5 counts as 5 percent, not 0.05.
			if ((entityStatEffect.Stat == EntityStatKindId.SectorDefense || entityStatEffect.Stat == EntityStatKindId.SectorIntelligenceDefense)
				&& (entityStatEffect.Source == EffectSourceKindId.HeroSkill || entityStatEffect.Source == EffectSourceKindId.HeroItem))
			{
				return entityStatEffect.Value;
			}
			return entityStatEffect.ValueInPercent;
		}

		public string GetBonusFromEffectsText(EntityEffectsManager.StatEffectsByActivation statEffectActivity, bool isCorrected = true)
		{
			// With a second format section, a negative value is written without its minus sign and
			// with at most one decimal; for example -12.34 gives "12.3".
			return GetBonusFromEffects(statEffectActivity, isCorrected).ToString("0.#;0.#;0", CultureInfo.InvariantCulture);
		}

		public string GetBonusFromEffectsTextSigned(EntityEffectsManager.StatEffectsByActivation statEffectActivity, bool isCorrected = true)
		{
			// The sign comes from the format itself; for example 5 gives "+5" and -2.24 gives
			// "-2.2".
			return GetBonusFromEffects(statEffectActivity, isCorrected).ToString("+0.#;-0.#;0", CultureInfo.InvariantCulture);
		}

		public double BonusValueActiveEffects
		{
			// A value stored by Cache wins; otherwise the multiplier scales the percentage. For
			// example, a multiplier of 200 with a bonus of 15 gives 30.
			get { return _bonusValueActiveEffects ?? _bonusMultiplier * GetBonusFromEffects(EntityEffectsManager.StatEffectsByActivation.Active) / 100; }
		}

		public double GetValue(bool includeActiveEffects = true)
		{
			if (!includeActiveEffects)
			{
				return _baseValue;
			}
			// The bonus percentage scales the multiplier, not the base value. For example, base
			// 100, multiplier 100 and an active bonus of 20 give 100 + 20 = 120.
			return _valueWithActiveEffects ?? (_baseValue + ((_bonusMultiplier * GetBonusFromEffects(EntityEffectsManager.StatEffectsByActivation.Active) / 100)));
		}

		public double GetConstructionTimeValue(bool includeActiveEffects)
		{
			if (!includeActiveEffects)
			{
				return _baseValue;
			}
			var bonusEfect = GetBonusFromEffects(EntityEffectsManager.StatEffectsByActivation.Active);
			// The bonus turns into a divisor: with bonus 20 the divisor is 0.8, so a base of 600
			// becomes 750. At bonus 100 the divisor is near zero and is replaced by 0.01, so 600
			// becomes 60000 instead of dividing by zero.
			bonusEfect = ((100 - bonusEfect) / 100);
			if (Math.Abs(bonusEfect) < 0.0001)
				bonusEfect = 0.01;
			return _baseValue / bonusEfect;
		}

		public Resources GetValueResources(bool includeActiveEffects)
		{
			if (!includeActiveEffects)
			{
				// Returns a clone or a new empty Resources, never the stored instance.
				return _baseValueResources == null ? new Resources() : _baseValueResources.Clone();
			}
			if (_baseValueResources == null)
			{
				return new Resources();
			}
			var res = _baseValueResources.Clone();
			// The multiplier is not used here. A bonus of 25 scales every resource by 1.25.
			res.Scale(1 + (GetBonusFromEffects(EntityEffectsManager.StatEffectsByActivation.Active) * 0.01));
			return res;
		}

		/// <summary>
		/// With addSign a positive plain value is written with a leading "+".
		/// </summary>
		public string GetValueText(bool includeActiveEffects = true, bool detailed = false, bool round = true, int beautyCoef = 1, bool addSign = false)
		{
			if (detailed)
				return GetValueDetailedText(includeActiveEffects, round, beautyCoef);
			// beautyCoef is applied before rounding. Zero and negative values get no "+", and
			// negatives keep their own minus.
			var value = GetValue(includeActiveEffects) * beautyCoef;
			return (addSign && value > 0 ? "+" : string.Empty) + ValueToString(round, value);
		}

		public string GetValueDetailedText(bool includeActiveEffects = true, bool round = true, int beautyCoef = 1)
		{
			// The zero check always includes active effects, whatever includeActiveEffects says.
			if (GetValue(true).Equals(0))
				return GetValueText(includeActiveEffects, false, round, beautyCoef);
			string bonusText = null;
			if (includeActiveEffects)
			{
				if (Math.Abs(GetBonusFromEffects(EntityEffectsManager.StatEffectsByActivation.Active)) > 0.1)
				{
					bonusText = GetBonusFromEffectsText(EntityEffectsManager.StatEffectsByActivation.Active) + "%";
				}
			}
			else
			{
				// Without effects the bonus is unknown, so "??" is shown after the base.
				bonusText = "??";
			}
			var value = GetValueText(includeActiveEffects, round: round, beautyCoef: beautyCoef);
			if (string.IsNullOrEmpty(bonusText))
			{
				return value;
			}
			// GetBonusFromEffectsText drops the minus, so the operator carries the sign. For
			// example, base 100, multiplier 100 and bonus -15 give "85 (100 - 15%)". A bonus with
			// magnitude of 0.1 or less returned early with only the value.
			var operatorText = GetBonusFromEffects(EntityEffectsManager.StatEffectsByActivation.Active) >= 0 ? "+" : "-";
			return string.Format("{0} ({1} {2} {3})", value, ValueToString(round, _baseValue * beautyCoef), operatorText, bonusText);
		}

		public string GetTimeValueText(bool includeEffects, bool isOwn, bool isShort = false)
		{
			if (!includeEffects)
			{
				// _baseValue is read as seconds.
				return DateFormatHelper.GetDateTimeString(TimeSpan.FromSeconds(_baseValue), DateFormatModes.Full, false, false, false);
			}
			var baseValueString = DateFormatHelper.GetDateTimeString(TimeSpan.FromSeconds(GetConstructionTimeValue(false)), DateFormatModes.Full, false, false, false);
			var valueString = DateFormatHelper.GetDateTimeString(TimeSpan.FromSeconds(GetConstructionTimeValue(true)), DateFormatModes.Full, false, false, false);
			// BonusValueActiveEffects is multiplier-scaled or cached, not a raw percentage. For
			// the owner, a magnitude below 1 shows only the effective time.
			var bonusEffect = BonusValueActiveEffects;
			if (Math.Abs(bonusEffect) < 1 && isOwn)
			{
				return valueString;
			}
			var operatorText = bonusEffect >= 0 ? "+" : "-";
			// isShort is checked only after the owner test, and yields just the effective time.
			if (isShort)
			{
				return string.Format("{0}", valueString);
			}
			// Others see "??" instead of the percentage. The percentage is shown as an absolute
			// value with full invariant precision, and its sign is given by operatorText.
			return string.Format("{0} ({1} {2} {3})", valueString, baseValueString, operatorText,
				isOwn ? Math.Abs(GetBonusFromEffects(EntityEffectsManager.StatEffectsByActivation.Active)).ToString(CultureInfo.InvariantCulture) + "%" : "??");
		}

		/// <summary>
		/// Arguments are passed by position: GetValueText(isOwn, corrected, ...) maps isOwn to
		/// includeActiveEffects and corrected to detailed, so the owner sees effect-included values
		/// and detailed text appears unless IgnoreEffects is set.
		/// </summary>
		public string GetValueTextFormated(bool isOwn, UnitWrapperReadOnly.UnitSource source = default(UnitWrapperReadOnly.UnitSource))
		{
			var corrected = !IgnoreEffects;
			switch (StatKindId)
			{
				case EntityStatKindId.TroopsSpeed:
					// Speed is multiplied by 60 before rounding; for example, 1.5 is shown as 90.
					return string.Format("{0} {1}", GetValueText(isOwn, corrected, true, 60),
						Localizer.Instance.Localize("forms-formUnitDescription_kmh"));
				case EntityStatKindId.TroopsResourcesCapacity:
					return GetValueText(isOwn, corrected);
				case EntityStatKindId.TroopsTrainingTime:
					// A base training time under 1, or a black-market source, is shown as instant.
					if (GetValue(false) < 1 || source == UnitWrapperReadOnly.UnitSource.BlackMarket)
						return Localization.Get("forms-formBuildingShop_buildingItemRenderer_instantly");
					// Positional mapping again: isOwn becomes includeEffects, and corrected
					// becomes GetTimeValueText's isOwn.
					return GetTimeValueText(isOwn, corrected, false);
				case EntityStatKindId.TroopsConsumption:
					return string.Format("{0} {1}", GetValueText(isOwn, corrected, false),
						Localizer.Instance.Localize("forms-UnitInfoControl-maintainCost"));
				case EntityStatKindId.TroopsAttack:
				case EntityStatKindId.TroopsIntelligence:
				case EntityStatKindId.TroopsDefenseInfantry:
				case EntityStatKindId.TroopsDefenseArmoured:
				case EntityStatKindId.TroopsDefenseArtillery:
				case EntityStatKindId.TroopsDefenseAerospace:
					return GetValueText(isOwn, corrected);
				default:
					// Any other stat kind has no formatted text.
					return string.Empty;
			}
		}

		/// <summary>
		/// Set only by Cache. When present, this value and _bonusValueActiveEffects take precedence
		/// over the sums computed from effects.
		/// </summary>
		private double? _valueWithActiveEffects;
		/// <summary>
		/// Lazy corrected sums, filled on first read and reset by Invalidate.
		/// </summary>
		private double? _bonusFromEffectsActive;
		private double? _bonusFromEffectsInactive;
		private double? _bonusValueActiveEffects;

		private double _baseValue;
		/// <summary>
		/// The bonus added to _baseValue is _bonusMultiplier times the percentage divided by 100.
		/// </summary>
		private double _bonusMultiplier;
		private readonly Resources _baseValueResources;

		public EntityStat(EntityStatKindId statKindId, double baseValue, double bonusMultiplier, Resources baseValueResources, bool bonusDirectionPositive, bool ignoreEffects)
		{
			StatKindId = statKindId;
			_baseValue = baseValue;
			_bonusMultiplier = bonusMultiplier;
			_baseValueResources = baseValueResources;
			BonusDirectionPositive = bonusDirectionPositive;
			IgnoreEffects = ignoreEffects;
		}

		/// <summary>
		/// Same as the other constructor, plus an ancestor whose BaseEffects are appended to this
		/// stat's own.
		/// </summary>
		public EntityStat(EntityStatKindId statKindId, EntityStat effectsAncestor, double baseValue, double bonusMultiplier, Resources baseValueResources, bool bonusDirectionPositive, bool ignoreEffects) :
			this(statKindId, baseValue, bonusMultiplier, baseValueResources, bonusDirectionPositive, ignoreEffects)
		{
			EffectsAncestor = effectsAncestor;
		}

		//Recalculating provided by user when using interactively

		public void Cache(UserWrapper user)
		{
			//manually cache the stats
			switch (StatKindId)
			{
				// Mining kinds take the buildings-only rate per hour as base and the full rate as
				// effective value, with the difference as bonus. For example, 1000 and 1200 give a
				// bonus of 200.
				case EntityStatKindId.SectorMiningMoney:
					_baseValue = user.Resources.ResourcesPerHourByBuildings.Money;
					_valueWithActiveEffects = user.Resources.ResourcesPerHour.Money;
					_bonusValueActiveEffects = _valueWithActiveEffects - _baseValue;
					break;
				case EntityStatKindId.SectorMiningUranium:
					_baseValue = user.Resources.ResourcesPerHourByBuildings.Uranium;
					_valueWithActiveEffects = user.Resources.ResourcesPerHour.Uranium;
					_bonusValueActiveEffects = _valueWithActiveEffects - _baseValue;
					break;
				case EntityStatKindId.SectorMiningTitanite:
					_baseValue = user.Resources.ResourcesPerHourByBuildings.Titanite;
					_valueWithActiveEffects = user.Resources.ResourcesPerHour.Titanite;
					_bonusValueActiveEffects = _valueWithActiveEffects - _baseValue;
					break;
				case EntityStatKindId.SectorMiningSilver:
					_baseValue = user.Resources.ResourcesPerHourByBuildings.Silver;
					_valueWithActiveEffects = user.Resources.ResourcesPerHour.Silver;
					_bonusValueActiveEffects = _valueWithActiveEffects - _baseValue;
					break;
				case EntityStatKindId.SectorConsumption:
					// Only the effective value is replaced; _baseValue keeps its constructor
					// value.
					_valueWithActiveEffects = user.Resources.ResourcesConsumedByTroops.Money;
					_bonusValueActiveEffects = 0; //no bonus for troops consumption
					break;
				case EntityStatKindId.HeroEnergyCapacityLimit:
					// Base and multiplier are both set to the limit L for the hero's level, so
					// with bonus p GetValue gives L·(1 + p/100).
					_baseValue = _bonusMultiplier = StaticData.Current.HeroData.GetHeroLevelInfo(user.Hero.Level).EnergyCapacityLimit;
					break;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}-{1} effects:{2}", StatKindId, _baseValue, AppliedEffects.Count());
		}

		private static string ValueToString(bool round, double value)
		{
			// When round is true, the value is rounded to a whole number with midpoints away from
			// zero (2.5 gives 3); otherwise it keeps two decimals using Math.Round's default
			// midpoint rule.
			return round ? Math.Round(value, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture) : Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
		}

		public object Clone()
		{
			return DirectClone();
		}
		public EntityStat DirectClone()
		{
			// Keeps the same ancestor and resources references and copies BaseEffects into a new
			// list, though the effect objects inside are shared. Values set by Cache and the
			// cached sums are not carried over, and the new List constructor needs BaseEffects to
			// be non-null.
			return new EntityStat(StatKindId, EffectsAncestor, _baseValue, _bonusMultiplier, _baseValueResources, BonusDirectionPositive, IgnoreEffects) { BaseEffects = new List<EntityStatEffect>(BaseEffects) };
		}
	}

	/// <summary>
	/// One effect on one stat. Stat, filter and value are serialized under short keys, while
	/// source, expiry and activity are runtime-only.
	/// </summary>
	public class EntityStatEffect
	{
		[JsonAttribute("s")]
		public EntityStatKindId Stat;
		[JsonAttribute("f")]
		public TroopsFilterId? TroopsFilterId;
		[JsonAttribute("v")]
		public double Value;

		[JsonSkipAttribute]
		public EffectSourceKindId Source;
		[JsonSkipAttribute]
		public int SourceTypeId;
		[JsonSkipAttribute]
		public DateTime? ExpiresOn;
		/// <summary>
		/// Decides which of the two bonus sums in EntityStat counts this effect.
		/// </summary>
		[JsonSkipAttribute]
		public bool IsActive = true;

		public EntityStatEffect()
		{
		}

		[JsonSkipAttribute]
		public string ValueTextSigned
		{
			get { return ValueInPercent.ToString("+0.#;-0.#;0", CultureInfo.InvariantCulture); }
		}

		[JsonSkipAttribute]
		public double ValueInPercent
		{
			// Only SectorDefense is divided by 100 (500 gives 5); SectorIntelligenceDefense is
			// not.
			get { return Stat == EntityStatKindId.SectorDefense ? Value / 100 : Value; }
		}

		[JsonSkipAttribute]
		public string ValueTextSignedPercent
		{
			get { return string.Format("{0}%", ValueTextSigned); }
		}

		public string GetDescription(UserReadContext user, bool withoutSource = false, EffectSourceKindId? forcedSource = default(EffectSourceKindId?))
		{
			// forcedSource overrides Source for the choice of text, but the fallback at the end
			// still prints Source.
			switch (forcedSource ?? Source)
			{
				case EffectSourceKindId.Technology:
					var tech = StaticData.GetObjectType(SourceTypeId);
					return string.Format("{0} {1}", Localizer.Instance.Localize("popups-senate_Detailed_technology_description", tech.Name), Localizer.Instance.Localize("UnitMapTooltip_level", user.Technologies[SourceTypeId].Level));
				case EffectSourceKindId.Item:
					var item = StaticData.Current.GetItemType(SourceTypeId);
					return string.Format("{0}", item.GraphicsInfo.Name);
				case EffectSourceKindId.DailyEvent:
					Quest quest = user.Quests.GetDailyEventQuest(null, SourceTypeId);
					// If no daily-event quest is found, the enum name of SourceTypeId is shown.
					return quest == null ? ((DailyEventContentId)SourceTypeId).ToString() : (string)quest.Name;
				case EffectSourceKindId.Building:
					var building = StaticData.GetObjectType(SourceTypeId);
					// An unknown building type falls back to a generic buildings label.
					if (building == null)
						return Localizer.Instance.Localize("forms-formSenate_sectorStatisticsControl_buildings");
					return string.Format("{0} {1}", Localizer.Instance.Localize("forms-common_building_caption", building.Name),
						Localizer.Instance.Localize("UnitMapTooltip_level", user.Sector.GetBuildingByType(SourceTypeId).ConstructionInfo.Level));
				case EffectSourceKindId.Artifact:
					var artifact = StaticData.GetObjectType(SourceTypeId);
					return Localizer.Instance.Localize("popups-detailedStatsPopup_artifactName", artifact.Name);
				case EffectSourceKindId.AllianceAchievement:
					var achievement = user.Stats.AllianceAchievements.FirstOrDefault(a => (int)a.TypeId == SourceTypeId);
					var achievementType = StaticData.Current.AllianceData.GetAchievementType((AllianceAchievementTypeId)SourceTypeId);
					// If the user has no achievement of this type, level 1 is shown.
					return string.Format("{0} {1} {2}", Localizer.Instance.Localize("popups-senate_Detailed_achievement"), achievementType.TextName, Localizer.Instance.Localize("UnitMapTooltip_level", achievement == null ? 1 : achievement.Level));
				case EffectSourceKindId.WonderBonus:
					return GetWonderBonus(withoutSource);
				case EffectSourceKindId.HeroItem:
				case EffectSourceKindId.HeroSkill:
					return GetHeroBonusDescription();
			}
			return Source.ToString();
		}

		public string GetHeroRecipeBonusDescription()
		{
			var stat = Stat.ToString();
			TroopsFilter filter;
			// A key is built only when the filter names exactly one troop group, for example
			// "recipe_" + stat + groupName. Any other number of groups falls back to the hero
			// bonus description, and an unknown filter or one without groups uses "recipe_" +
			// stat.
			if (TroopsFilterId.HasValue && StaticData.Current.TroopsFilters.ContainsKey((int)TroopsFilterId.Value)
				&& (filter = StaticData.Current.TroopsFilters[(int)TroopsFilterId.Value]).AffectedTroopsGroups != null)
			{
				if (filter.AffectedTroopsGroups.Count != 1)
					return GetHeroBonusDescription();
				var groupId = filter.AffectedTroopsGroups.First();
				var groupName = groupId.GetName();
				var filterKey = string.Format("recipe_{0}{1}", stat, groupName);
				return Localizer.Instance.Localize(filterKey);
			}
			var key = string.Format("recipe_{0}", stat);
			return Localizer.Instance.Localize(key);
		}

		public string GetHeroBonusDescription()
		{
			var statName = StaticData.Current.StatTypeData.GetStatTypeInfo(Stat).Description;
			// With no filter, or an unknown filter id, only the stat description is returned.
			if (!TroopsFilterId.HasValue || !StaticData.Current.TroopsFilters.ContainsKey((int)TroopsFilterId.Value))
				return statName;
			var affectedTroopsNames = string.Empty;
			TroopsFilter filter = StaticData.Current.TroopsFilters[(int)TroopsFilterId.Value];
			// The first non-null list wins: kinds, then groups, then type ids. The result reads
			// "stat: name, name".
			if (filter.AffectedTroopsKinds != null)
			{
				for (int a = 0; a < filter.AffectedTroopsKinds.Count; a++)
				{
					affectedTroopsNames += (a > 0 ? ", " : string.Empty) + filter.AffectedTroopsKinds[a].GetNameMultiple();
				}
			}
			else if (filter.AffectedTroopsGroups != null)
			{
				for (int a = 0; a < filter.AffectedTroopsGroups.Count; a++)
				{
					affectedTroopsNames += (a > 0 ? ", " : string.Empty) + filter.AffectedTroopsGroups[a].GetLocalizedName();
				}
			}
			else if (filter.AffectedTroopsTypes != null)
			{
				for (int a = 0; a < filter.AffectedTroopsTypes.Count; a++)
				{
					// Type ids are looked up among the scene object types, and ids with no match
					// are skipped.
					var troop = StaticData.Current.SceneObjectTypes.FirstOrDefault(sot => sot.Id == filter.AffectedTroopsTypes[a]);
					if (troop == null)
						continue;
					affectedTroopsNames += (a > 0 ? ", " : string.Empty) + troop.Name;
				}
			}
			return string.Format("{0}: {1}", statName, affectedTroopsNames);
		}

		private string GetWonderBonus(bool withoutSource)
		{
			var troopType = Localizer.Instance.Localize(WonderManager.GetWonderBonusTroopsType(TroopsFilterId));
			var wonderText = Localizer.Instance.Localize(WonderManager.GetWonderBonusDescription(Stat, TroopsFilterId), troopType);
			// withoutSource leaves out the wonder-bonus prefix.
			return withoutSource
				? wonderText
				: string.Format("{0} {1}", Localizer.Instance.Localize("popups-senate_Detailed_wonderBonus"), wonderText);
		}

		public bool AffectsTroopType(int sotId)
		{
			// No filter means every troop type is affected. Otherwise the filter id is read
			// straight from TroopsFilters, so it must be present.
			return !TroopsFilterId.HasValue || StaticData.Current.TroopsFilters[(int)TroopsFilterId.Value].AffectedTroopsTypes.Contains(sotId);
		}

		public List<int> GetAffectedTroopsTypes()
		{
			if (!TroopsFilterId.HasValue)
				return StaticData.GetAllTroopTypes();
			return StaticData.Current.TroopsFilters[(int)TroopsFilterId.Value].AffectedTroopsTypes;
		}

		public EntityStatEffect Clone()
		{
			return (EntityStatEffect)MemberwiseClone(); //yes, shallow copy is deep enough
		}

		public override string ToString()
		{
			return string.Format("{0} from:{1}-{2}", Value, Source, SourceTypeId);
		}
	}

	public static class EntityStatKindIdExt
	{
		/// <summary>
		/// Only the four troop-defense kinds map to a group; any other kind throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static TroopsGroupId ToDefenseTroopsGroupId(this EntityStatKindId statKindId)
		{
			switch (statKindId)
			{
				case EntityStatKindId.TroopsDefenseInfantry: return TroopsGroupId.Infantry;
				case EntityStatKindId.TroopsDefenseArmoured: return TroopsGroupId.Armoured;
				case EntityStatKindId.TroopsDefenseArtillery: return TroopsGroupId.Artillery;
				case EntityStatKindId.TroopsDefenseAerospace: return TroopsGroupId.Aerospace;
			}
			throw new ArgumentOutOfRangeException("statKindId");
		}
	}
}
