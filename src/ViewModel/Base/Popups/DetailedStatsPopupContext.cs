/*
 * Builds the detailed statistics popup for one stat chosen by State.InfoType. Set caches whether
 * the troops belong to the user, Subscribe listens to the user's entity-effect changes, and
 * Refresh clears the row list and calls FillPopup. FillPopup records the icon index and dispatches
 * to one setup method per stat group. Each setup method opens its own user read, fills TitleText,
 * DescriptionText and DescriptionValue, appends rows to Details, and sets EmptyText when no row
 * was added. The troop setups read the shared _isOwn flag, so it must be set from the current
 * state before they run.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;

namespace Assets.ViewModel.Base.Popups
{
    /// <summary>
    /// Context for the detailed statistics of some unit of the game. Can display statistics
    /// of :   total attack of 
    ///         total protection from different troops types of 
    ///         total recon of unit 
    ///         total protection for building from artificial intelligence   
    ///         credits earned per hour and current amounts of resources in the vaults
    ///         credits,titanit, uranium, silver earned per hour
    ///         
    /// Can be opened having a State object that
    /// wraps the type of the unit and the type of the ship(hero or general)
    /// </summary>
    public class DetailedStatsPopupContext : PopupContextRefreshable<DetailedStatsPopupContext.State>
    {
        /// <summary>
        /// Localization id used as a format: SetupResourcesData passes the stat's per-hour detailed
        /// text as its argument and puts the result in DescriptionValue.
        /// </summary>
        private const string PerHour = "forms-formSenate_sectorStatisticsControl_value_per_hour";
        /// <summary>
        /// This and the next four ids feed EmptyText, which the setup methods set only when Details
        /// has no rows after filling.
        /// </summary>
        private const string EmptyNoInfluence = "forms-formUnitInfo_noInfluence";
        private const string EmptyNoEnemies = "forms-formSenate_SectorStatistics_noEnemies";
        private const string EmptyNoAllies = "forms-formSenate_SectorStatistics_noAllies";
        private const string EmptyNoIntelligenceBonus = "forms-formSenate_SectorStatistics_noIntelligenceBonus";
        private const string EmptyNoDefenseBonus = "forms-formSenate_SectorStatistics_noDefenseBonus";
        /// <summary>
        /// Shown in EmptyText instead of effect rows when the troops are not the user's own; the
        /// troop setups return right after setting it.
        /// </summary>
        private const string NotYoursUnit = "forms-formUnitInfo_notYoursUnit";
        /// <summary>
        /// Cached in Set from State.TroopsOwnerType. The troop setups pass it to value formatting
        /// and list effect rows only when it is true.
        /// </summary>
        private bool _isOwn;

        /// <summary>
        /// Type of the popup to display
        /// </summary>
        public enum InfoPopupType
        {
            /// <summary>
            /// FillPopup casts these values to int for IconType, so member order defines the icon
            /// index: Credits is 0, Titanite 1, and so on up to TroopsIntelligence at 17. Adding
            /// members anywhere but the end shifts the indices of those after it.
            /// </summary>
            Credits,
            Titanite,
            Uranium,
            Allies,
            Enemies,
            SectorDefense,
            SectorRecon,
            TroopsAttack,
            DefFromInfantry, //General defense(Corps)
            DefFromArmored,
            DefFromArtillery,
            DefFromAir,
            TroopsSpeed,
            TroopsCapacity, // Resources capacity
            TroopsTrainingTime,
            TroopsConsumption,
            /// <summary>
            /// Silver sits at index 16, away from the other resource members, but FillPopup maps it
            /// by name to the same resource setup as Credits, Titanite and Uranium.
            /// </summary>
            Silver,
            TroopsIntelligence
        }

        /// <summary>
        /// Cast to int for DetailedStatsPopupItem.ValueColor; the item code shown sets only White
        /// (0) and Blue (1).
        /// </summary>
        public enum InfoPopupValueColor
        {
            White,
            Blue,
            Offence,
            Defence,
            Recon
        }

        /// <summary>
        /// Input for one opening of the popup. InfoType selects the setup method. The troop setups
        /// need TroopSot and return before setting any text when it is null.
        /// </summary>
        public class State
        {
            // a type of the stat that will be shown
            public InfoPopupType InfoType;
            /// <summary>
            /// Its Id selects the troop stat, and its TroopsInfo.GroupId decides whether effect
            /// rows are listed; the Missile group gets none.
            /// </summary>
            public SceneObjectType TroopSot;
            /// <summary>
            /// Only TroopsOwnerType.Own makes _isOwn true; every other value is treated as a
            /// foreign unit.
            /// </summary>
            public TroopsOwnerType TroopsOwnerType;
            /// <summary>
            /// Passed to value formatting in each troop setup. SetupCharacteristics also lists no
            /// effects when it is BlackMarket.
            /// </summary>
            public Assets.Model.Base.Gameplay.Units.UnitWrapperReadOnly.UnitSource UnitSource;
            /// <summary>
            /// Passed as the third argument of GetTroopStat for attack and defense, and for speed
            /// and capacity through isSpeed. Intelligence, training time and consumption pass false
            /// instead.
            /// </summary>
            public bool IsHeroSquadUnitInfo;
        }

        /// <summary>
        /// A collection of the items of details(units,users or effects)
        /// </summary>
        public readonly Collection<DetailedStatsPopupItem> Details = new Collection<DetailedStatsPopupItem>();

        /// <summary>
        /// Contains a text colored accordingly to the type of the stat with a value
        /// </summary>
        public readonly StringProperty TitleText = new StringProperty();

        /// <summary>
        /// Contains a description "per hour" if Credits or Resources type is used
        /// </summary>
        public readonly StringProperty DescriptionText = new StringProperty();

        /// <summary>
        /// Contains a "per hour" value text if Credits or Resources type is used
        /// </summary>
        public readonly StringProperty DescriptionValue = new StringProperty();

        /// <summary>
        /// Contains a text that is shown if there are no units found
        /// </summary>
        public readonly StringProperty EmptyText = new StringProperty();

        /// <summary>
        /// Type of the current popup is set
        /// </summary>
        public readonly IntProperty IconType = new IntProperty();

        /// <summary>
        /// Acquires and sets the data about the current troops
        /// </summary>
        protected override void Set()
        {
            // Every value other than Own, including a default, gives false and so the "not yours"
            // path.
            _isOwn = CurrentState.TroopsOwnerType == TroopsOwnerType.Own;
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            // Only the entity-effects change event is enabled, although the allies and enemies
            // lists read KnownUsers and UserNotes rather than EntityEffects.
            Subscriber.Enable(user.EntityEffects.OnChanged);
        }

        /// <summary>
        /// Fills the popup with the data after it is set, needs open state
        /// </summary>
        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            // Every setup method only appends rows and tests Details.Count to choose the empty
            // text. Without this clear, a second refresh would duplicate the rows and hide the
            // empty message.
            Details.Clear();
            // The passed user is not used; each setup method opens its own read through
            // ReadUserOrUseCurrent.
            FillPopup();
        }

        private void FillPopup()
        {
            // For example, DefFromAir gives icon index 11.
            IconType.Set((int)CurrentState.InfoType);
            // Every InfoPopupType member has a case, so no default branch is needed; a new member
            // with no case here would leave all texts unchanged.
            switch (CurrentState.InfoType)
            {
                case (InfoPopupType.Credits):
                    // The four resource kinds share one setup and differ only by the sector mining
                    // stat passed in.
                    SetupResourcesData(EntityStatKindId.SectorMiningMoney);
                    break;
                case (InfoPopupType.Titanite):
                    SetupResourcesData(EntityStatKindId.SectorMiningTitanite);
                    break;
                case (InfoPopupType.Uranium):
                    SetupResourcesData(EntityStatKindId.SectorMiningUranium);
                    break;
                case (InfoPopupType.Silver):
                    SetupResourcesData(EntityStatKindId.SectorMiningSilver);
                    break;
                // Allies and enemies share one setup; the contacts filter decides the list, the
                // texts and the row color.
                case (InfoPopupType.Allies):
                    SetupAlliesData(Assets.Model.Base.Gameplay.Misc.KnownUserWrapperReadOnly.ContactsFilter.Friends);
                    break;
                case (InfoPopupType.Enemies):
                    SetupAlliesData(Assets.Model.Base.Gameplay.Misc.KnownUserWrapperReadOnly.ContactsFilter.Enemies);
                    break;
                case (InfoPopupType.SectorDefense):
                    SetupSectorDefenseData();
                    break;
                case (InfoPopupType.SectorRecon):
                    SetupSectorReconData();
                    break;
                case (InfoPopupType.TroopsAttack):
                    SetupTroopsAttackData();
                    break;
                // The four defense kinds share one setup; the stat kind selects both the stat read
                // and the description label.
                case (InfoPopupType.DefFromInfantry):
                    SetupDefFromData(EntityStatKindId.TroopsDefenseInfantry);
                    break;
                case (InfoPopupType.DefFromArmored):
                    SetupDefFromData(EntityStatKindId.TroopsDefenseArmoured);
                    break;
                case (InfoPopupType.DefFromArtillery):
                    SetupDefFromData(EntityStatKindId.TroopsDefenseArtillery);
                    break;
                case (InfoPopupType.DefFromAir):
                    SetupDefFromData(EntityStatKindId.TroopsDefenseAerospace);
                    break;
                // Speed, capacity, training time and consumption share one setup that is keyed by
                // the troop stat kind.
                case (InfoPopupType.TroopsSpeed):
                    SetupCharacteristics(EntityStatKindId.TroopsSpeed);
                    break;
                case (InfoPopupType.TroopsCapacity):
                    SetupCharacteristics(EntityStatKindId.TroopsResourcesCapacity);
                    break;
                case (InfoPopupType.TroopsTrainingTime):
                    SetupCharacteristics(EntityStatKindId.TroopsTrainingTime);
                    break;
                case (InfoPopupType.TroopsConsumption):
                    SetupCharacteristics(EntityStatKindId.TroopsConsumption);
                    break;
                case (InfoPopupType.TroopsIntelligence):
                    SetupTroopsIntelligenceData();
                    break;
            }
        }

        /// <summary>
        /// Prepares the popup to display the data for either resources population
        /// or resources mining
        ///  @param statType is the type of stat actually
        /// </summary>
        private void SetupResourcesData(EntityStatKindId statType)
        {
            // The user read is disposed at the end of the block, so every stat access and row
            // creation has to happen inside it.
            using (var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                string titleTextLocId = string.Empty;
                string descriptionTextLocId = string.Empty;
                string detailsTextLocId = string.Empty;
                // FillPopup sends only these four kinds here. Each case picks the title, the
                // description and the label of the first row.
                switch (statType)
                {
                    case (EntityStatKindId.SectorMiningMoney):
                        titleTextLocId = "forms-common_money";
                        descriptionTextLocId = "forms-boost-creditsProduction";
                        detailsTextLocId = "popups-senate_Detailed_vaults";
                        break;
                    case (EntityStatKindId.SectorMiningTitanite):
                        titleTextLocId = "forms-common_titanite";
                        descriptionTextLocId = "forms-boost-titaniumProduction";
                        detailsTextLocId = "popups-senate_Detailed_titaniumMines";
                        break;
                    case (EntityStatKindId.SectorMiningUranium):
                        titleTextLocId = "forms-common_uranium";
                        descriptionTextLocId = "forms-boost-uraniumProduction";
                        detailsTextLocId = "popups-senate_Detailed_uraniumMines";
                        break;
                    case (EntityStatKindId.SectorMiningSilver):
                        titleTextLocId = "forms-common_silver";
                        descriptionTextLocId = "forms-boost-silverProduction";
                        detailsTextLocId = "popups-senate_Detailed_silverMines";
                        break;
                }
                TitleText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(titleTextLocId));
                DescriptionText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(descriptionTextLocId));
                // The per-hour localization format wraps the stat's detailed value text, which
                // becomes the header value.
                DescriptionValue.Set(
                    Model.Base.Common.Localization.Localizer.Instance.Localize(PerHour,
                        user.EntityEffects.GetSectorStat(statType).GetValueDetailedText(true,true,1)
                        ));
                // The first row holds the stat's raw value, formatted with the invariant culture
                // so the decimal separator does not follow the device locale. The two-string Set
                // defaults to positive, which gives a blue value and icon index 100.
                Details.Add(
                    new DetailedStatsPopupItem().Set(
                        user.EntityEffects.GetSectorStat(statType).GetValue(false).ToString(CultureInfo.InvariantCulture),
                        Model.Base.Common.Localization.Localizer.Instance.Localize(detailsTextLocId))
                    );
                // The stat's effects follow the value row with a percent sign, then come at most
                // two summed hero rows.
                AddEffectsToDetails(user.EntityEffects.GetSectorStat(statType),true);
                // Only credits get a second block that lists the sector consumption stat and its
                // effects below the mining rows.
                if (statType == EntityStatKindId.SectorMiningMoney)
                {
                    //second consumption block if need
                    var sectorStat = user.EntityEffects.GetSectorStat(EntityStatKindId.SectorConsumption);
                    // Passing false colors this consumption row white rather than blue.
                    Details.Add(
                        new DetailedStatsPopupItem().Set(
                            sectorStat.GetValueText(true, false, true, 1),
                        Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formSenate_SectorStatistics_Units_Consumption"),
                            false)
                        );
                    // Unlike AddEffectsToDetails, this loop adds every applied effect, including
                    // inactive and hero-sourced ones, and leaves needPercent at its default of
                    // true.
                    foreach (var appliedEffect in sectorStat.AppliedEffects)
                    {
                        Details.Add(
                            new DetailedStatsPopupItem().Set(
                                appliedEffect,
                                sectorStat.BonusDirectionPositive));
                    }
                }
            }
        }
        /// <summary>
        /// Lists the known users that match the filter as numbered rows, and shows their count as
        /// the header value.
        /// </summary>
        private void SetupAlliesData(Model.Base.Gameplay.Misc.KnownUserWrapperReadOnly.ContactsFilter usersType)
        {
            using (var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                TitleText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(
                    usersType == Model.Base.Gameplay.Misc.KnownUserWrapperReadOnly.ContactsFilter.Friends
                        ? "forms-common_allies"
                        : "forms-common_enemies"
                    ));
                // Uses the same localized word as the title with a trailing colon appended.
                DescriptionText.Set(string.Format("{0}:",Model.Base.Common.Localization.Localizer.Instance.Localize(
                    usersType == Model.Base.Gameplay.Misc.KnownUserWrapperReadOnly.ContactsFilter.Friends
                        ? "forms-common_allies"
                        : "forms-common_enemies"
                    )));
                // Counts the rows actually added, so skipped contacts consume no number. For
                // example, contacts A, B and C where B has no note give "# 1" for A, "# 2" for C
                // and a count of 2.
                int i = 0;
                foreach (var uId in user.KnownUsers.FilterContacts(usersType))
                {
                    // A contact without a user note is skipped rather than shown without a name.
                    UserNote userInfo = Model.Base.AppModel.UserNotes[uId];
                    if (userInfo == null)
                    {
                        continue;
                    }
                    // The third argument makes friend rows blue and enemy rows white.
                    Details.Add(
                        new DetailedStatsPopupItem().Set(
                            string.Format("# {0}",i+1),
                            userInfo.UserName,
                            (usersType == Model.Base.Gameplay.Misc.KnownUserWrapperReadOnly.ContactsFilter.Friends)
                            )
                        );
                    ++i;
                }
                // This is the number of rows added, not the number of contacts the filter
                // returned.
                DescriptionValue.Set(i);
                // Details was cleared in Refresh and only this loop adds rows, so this is the same
                // test as i being 0.
                if (Details.Count == 0)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(
                        usersType == Model.Base.Gameplay.Misc.KnownUserWrapperReadOnly.ContactsFilter.Friends
                        ? EmptyNoAllies
                        : EmptyNoEnemies));
                }
            }
        }
        /// <summary>
        /// Shows the active-effect bonus on sector defense as the header value, with the
        /// contributing effects listed below it without percent signs.
        /// </summary>
        private void SetupSectorDefenseData()
        {
            using (var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                TitleText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-artifacts_affectedGroupId_defense"));
                DescriptionText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formSenate_sectorStatisticsControl_defence_bonus_inline"));
                var sectorStat = user.EntityEffects.GetSectorStat(EntityStatKindId.SectorDefense);
                DescriptionValue.Set(
                    sectorStat.GetBonusFromEffectsText(
                        Model.Base.Gameplay.EntityEffects.EntityEffectsManager.StatEffectsByActivation.Active)
                        );
                // needPercent is false here, so the effect rows show no percent sign, unlike the
                // troop and resource setups.
                AddEffectsToDetails(sectorStat,false);
                if (Details.Count == 0)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(EmptyNoDefenseBonus));
                }
            }
        }

        /// <summary>
        /// Same layout as SetupSectorDefenseData, but built from the sector intelligence-defense
        /// stat and with its own empty message.
        /// </summary>
        private void SetupSectorReconData()
        {
            using (var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                TitleText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-defenceFromIntelligence"));
                DescriptionText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formSenate_sectorStatisticsControl_defence_intelligence_inline"));
                var sectorStat = user.EntityEffects.GetSectorStat(EntityStatKindId.SectorIntelligenceDefense);

                DescriptionValue.Set(
                    sectorStat.GetBonusFromEffectsText(
                        Model.Base.Gameplay.EntityEffects.EntityEffectsManager.StatEffectsByActivation.Active
                        ));
                // As in the defense setup, the rows carry no percent sign.
                AddEffectsToDetails(sectorStat,false);

                if (Details.Count == 0)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(EmptyNoIntelligenceBonus));
                }
            }
        }

        /// <summary>
        /// Without a troop type, this returns before any property is set, so TitleText and the
        /// other texts keep whatever they held before.
        /// </summary>
        private void SetupTroopsAttackData()
        {
            if(CurrentState.TroopSot == null)
            {
                return;
            }
            TitleText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formChooseTroops_troops_kind_attack"));
            DescriptionText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_attack"));
            using (var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                // The header value is set for foreign troops as well; _isOwn and UnitSource are
                // passed into the formatting.
                DescriptionValue.Set(
                    user.EntityEffects.GetTroopStat(CurrentState.TroopSot.Id, EntityStatKindId.TroopsAttack,CurrentState.IsHeroSquadUnitInfo).GetValueTextFormated(_isOwn, CurrentState.UnitSource));
                // For foreign troops the "not yours" text replaces the rows, and the early return
                // skips the EmptyNoInfluence fallback.
                if (_isOwn == false)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(NotYoursUnit));
                    return;
                }
                // Missile troops list no effects, so their popup always ends with the
                // EmptyNoInfluence text.
                if (_isOwn && CurrentState.TroopSot.TroopsInfo.GroupId != TroopsGroupId.Missile)
                {
                    // Missile Troops do not have bonuses
                    var attack = user.EntityEffects.GetTroopStat(CurrentState.TroopSot.Id, EntityStatKindId.TroopsAttack, CurrentState.IsHeroSquadUnitInfo);
                    AddEffectsToDetails(attack, true);
                }
                if (Details.Count == 0)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(EmptyNoInfluence));
                }
            }
        }
        /// <summary>
        /// Mirrors SetupTroopsAttackData, except that the third GetTroopStat argument is always
        /// false rather than IsHeroSquadUnitInfo.
        /// </summary>
        private void SetupTroopsIntelligenceData()
        {
            if (CurrentState.TroopSot == null)
            {
                return;
            }
            TitleText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formChooseTroops_troops_kind_intelligence"));
            DescriptionText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formAdvisers_filter_intelligence"));

            using (var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                var troopSotId = CurrentState.TroopSot.Id;
                DescriptionValue.Set(
                    user.EntityEffects.GetTroopStat(troopSotId, EntityStatKindId.TroopsIntelligence, false)
                        .GetValueTextFormated(_isOwn, CurrentState.UnitSource));
                if (_isOwn == false)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(NotYoursUnit));
                    return;
                }
                if (_isOwn && CurrentState.TroopSot.TroopsInfo.GroupId != TroopsGroupId.Missile)
                {
                    // Missile Troops do not have bonuses                   
                    var interligence = user.EntityEffects.GetTroopStat(troopSotId, EntityStatKindId.TroopsIntelligence, false);                    
                    // Rows carry a percent sign, like the other troop stats.
                    AddEffectsToDetails(interligence, true);
                }
                if (Details.Count == 0)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(EmptyNoInfluence));
                }
            }
        }

        /// <summary>
        /// Shows one defense stat of the troop type, with a description that combines the defense
        /// title and the attacker kind.
        /// </summary>
        private void SetupDefFromData(EntityStatKindId defType)
        {
            if(CurrentState.TroopSot == null)
            {
                return;
            }
            TitleText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formChooseTroops_troops_kind_defense"));
            string defKindLocId = string.Empty;
            switch (defType)
            {
                case EntityStatKindId.TroopsDefenseInfantry:
                    // Despite the name, this variable holds already localized text, which is used
                    // directly in the description below.
                    defKindLocId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_protection_corps");
                    break;
                case EntityStatKindId.TroopsDefenseArmoured:
                    defKindLocId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_protection_armoured");
                    break;
                case EntityStatKindId.TroopsDefenseArtillery:
                    defKindLocId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_protection_artillery");
                    break;
                case EntityStatKindId.TroopsDefenseAerospace:
                    defKindLocId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_protection_aviation");
                    break;
            }
            // This reads TitleText.Value, which was set just above, so the title must be set
            // first. The result is the defense title and the kind label joined by a space.
            DescriptionText.Set(string.Format("{0} {1}", TitleText.Value,defKindLocId));
            using (var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                var troopSotId = CurrentState.TroopSot.Id;
                DescriptionValue.Set(
                    user.EntityEffects.GetTroopStat(troopSotId, defType,CurrentState.IsHeroSquadUnitInfo).GetValueTextFormated(_isOwn, CurrentState.UnitSource));
                if (_isOwn == false)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(NotYoursUnit));
                    return;
                }
                // The condition order differs from the other troop setups, but the check is the
                // same: own troops that are not missiles.
                if (CurrentState.TroopSot.TroopsInfo.GroupId != TroopsGroupId.Missile && _isOwn)
                {
                    // Missile Troops do not have bonuses
                    AddEffectsToDetails(user.EntityEffects.GetTroopStat(troopSotId, defType, CurrentState.IsHeroSquadUnitInfo), true);
                }
            }
            // This check runs after the user read is disposed; it depends only on Details, so the
            // result is the same.
            if (Details.Count == 0)
            {
                EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(EmptyNoInfluence));
            }
        }

        /// <summary>
        /// Handles the four troop parameters with one title and a description chosen by the stat
        /// kind.
        /// </summary>
        private void SetupCharacteristics(EntityStatKindId characteristicsType)
        {
            if(CurrentState.TroopSot == null)
            {
                return;
            }
            TitleText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_params"));
            using(var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                var troopSotId = CurrentState.TroopSot.Id;
                string descLocId = string.Empty;
                // Despite its name, this carries IsHeroSquadUnitInfo for both speed and capacity;
                // training time and consumption leave it false, and it goes as the third argument
                // to GetTroopStat.
                bool isSpeed = false;
                switch (characteristicsType)
                {
                    case EntityStatKindId.TroopsSpeed:
                        descLocId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_speed");
                        isSpeed = CurrentState.IsHeroSquadUnitInfo;
                        break;
                    case EntityStatKindId.TroopsResourcesCapacity:
                        descLocId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_res_for_robbery");
                        isSpeed = CurrentState.IsHeroSquadUnitInfo;
                        break;
                    case EntityStatKindId.TroopsTrainingTime:
                        descLocId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_building_time");
                        break;
                    case EntityStatKindId.TroopsConsumption:
                        descLocId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formUnitDescription_maintenance_costs");
                        break;
                
                }
                DescriptionText.Set(descLocId);
                DescriptionValue.Set(
                    user.EntityEffects.GetTroopStat(troopSotId, characteristicsType, isSpeed).GetValueTextFormated(_isOwn,CurrentState.UnitSource));
                if (_isOwn == false)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(NotYoursUnit));
                    return;
                }
                // Besides own, non-missile troops, this also requires that the unit does not come
                // from the black market; otherwise only the header value and the empty text
                // remain.
                if (_isOwn && 
                    CurrentState.TroopSot.TroopsInfo.GroupId != TroopsGroupId.Missile 
                    && CurrentState.UnitSource != Model.Base.Gameplay.Units.UnitWrapperReadOnly.UnitSource.BlackMarket)
                {
                    // Missile Troops do not have bonuses, and no effects are shown for black market units
                    AddEffectsToDetails(
                        user.EntityEffects.GetTroopStat(
                            troopSotId, characteristicsType,isSpeed), 
                        true);
                }
                if (Details.Count == 0)
                {
                    EmptyText.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(EmptyNoInfluence));
                }
            }

        }

        /// <summary>
        /// Creates the details based on the {@code stat}'s children
        /// @param stat is the stat the children effects will be put into the details
        ///             with description
        /// @param needPercent a bool that decides if there should be a percent behind the value
        /// </summary>
        private void AddEffectsToDetails(EntityStat stat, bool needPercent)
        {
            // Only active effects that are not from a hero skill or a hero item get their own row,
            // in AppliedEffects order. The hero effects are summed into at most one row each
            // below.
            foreach (EntityStatEffect effectData in stat.AppliedEffects)
            {
                if (effectData.IsActive && 
                    (effectData.Source != EffectSourceKindId.HeroSkill &&
                    effectData.Source != EffectSourceKindId.HeroItem))
                {
                    Details.Add(new DetailedStatsPopupItem().Set(effectData, stat.BonusDirectionPositive, needPercent));
                }
            }
            // Returns null when the active hero-skill values sum to under 0.0001 in magnitude; for
            // example, +5 and -5 give no row. A non-null row is always blue, whatever the stat
            // direction.
            var heroSkill = DetailedStatsPopupItem.CreateHeroStatItem(stat, EffectSourceKindId.HeroSkill, needPercent);
            if (heroSkill != null)
            {
                Details.Add(heroSkill);
            }
            // The hero equipment row, if any, always comes after the hero skill row.
            var heroEquip = DetailedStatsPopupItem.CreateHeroStatItem(stat, EffectSourceKindId.HeroItem, needPercent);
            if (heroEquip != null)
            {
                Details.Add(heroEquip);
            }
        }

        /// <summary>
        /// Bound close action; passes false to the base Close.
        /// </summary>
        public void OnCloseClick()
        {
            Close(false);
        }
    }
}
