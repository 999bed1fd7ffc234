namespace Assets.ViewModel.Base.Forms.UnitInfo
{
    using System.Linq;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.ViewModel.Base.Controls;
    using Assets.ViewModel.Base.Popups;
    using Model.Base.Common;
    using Model.Base.Common.Localization;
    using Model.Base.Gameplay;
    using Model.Base.Gameplay.Common.SceneObjectTypes;
    using Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Model.Base.Gameplay.EntityEffects.Data;
    using Model.Base.Gameplay.Troops;
    using Assets.Model.Base.Gameplay.Units;

    /// <summary>
    /// This view-model holds the bindable values of the unit parameters panel for one troop type.
    /// Set must be called before any click handler, because the handlers read _type,
    /// _troopsOwnerType and the hero-squad flag that Set stores.
    /// </summary>
    public class UnitParametersContext : SimpleContext
    {
        #region Fields

        private TroopsOwnerType _troopsOwnerType;

        public readonly BoolProperty ShowAttack = new BoolProperty();
        public readonly BoolProperty SimpleAttackVisibility = new BoolProperty();
        public readonly IntProperty StrategistUnitsCapacity = new IntProperty();
        public readonly StringProperty StrategistInfo = new StringProperty();
        public readonly Collection<RelatedObjItemContext> StrategistGroup = new Collection<RelatedObjItemContext>();
        public readonly BoolProperty ShowStrategist = new BoolProperty();
        public readonly IntProperty ReconAttackerBar = new IntProperty();
        public readonly BoolProperty IsReconStrategist = new BoolProperty();
        public readonly BoolProperty IsAttackingStrategist = new BoolProperty();
        public readonly BoolProperty IsDefenceStrategist = new BoolProperty();
        public readonly BoolProperty IsRobot = new BoolProperty();
        public readonly IntProperty ColorId = new IntProperty();

        public readonly StringProperty AttackString = new StringProperty();
        public readonly StringProperty MaxDefence = new StringProperty();
        public readonly StringProperty DefFromInfantry = new StringProperty();
        public readonly StringProperty MaxDefFromInfantry = new StringProperty();
        public readonly StringProperty DefFromArmored = new StringProperty();
        public readonly StringProperty MaxDefFromArmored = new StringProperty();
        public readonly StringProperty DefFromArtillery = new StringProperty();
        public readonly StringProperty MaxDefFromArtillery = new StringProperty();
        public readonly StringProperty DefFromAir = new StringProperty();
        public readonly StringProperty MaxDefFromAir = new StringProperty();
        public readonly StringProperty Speed = new StringProperty();
        public readonly StringProperty Capacity = new StringProperty();
        public readonly StringProperty Consumption = new StringProperty();
        public readonly StringProperty TrainingTime = new StringProperty();

        public readonly StringProperty StrategistMaxBonus = new StringProperty();

        private SceneObjectType _type;
        private bool _isOwn;
        private UnitWrapperReadOnly.UnitSource _unitSource;
        private bool _isFormedHeroSquad;

        #endregion

        #region Public Methods

        /// <summary>
        /// Stores the type and viewer context, then fills every displayed value. The type must be a
        /// non-robot troop type without building info, otherwise this throws
        /// NotImplementedException. The properties can be set again on later calls.
        /// </summary>
        public void Set(
            UserReadContext user,
            SceneObjectType currentTroopType,
            UnitWrapperReadOnly.UnitSource source,
            TroopsOwnerType troopsOwnerType,
            bool isFormedHeroSquad = false)
        {
            this._troopsOwnerType = troopsOwnerType;
            _type = currentTroopType;
            // Every later GetValue and text call takes this flag, so it must be set before any
            // stat is read.
            _isOwn = this._troopsOwnerType == TroopsOwnerType.Own;
            _unitSource = source;
            _isFormedHeroSquad = isFormedHeroSquad;
            var typeInfo = _type.TroopsInfo;

            // Buildings, types with no troop info and the Robots group all end here with an
            // exception, so past this check typeInfo is non-null and IsRobot can only be false.
            if (_type.BuildingInfo != null
                || _type.TroopsInfo == null
                || _type.TroopsInfo.GroupId == TroopsGroupId.Robots)
            {
                throw new System.NotImplementedException(
                    "j.doe: we should user building info for Robots");
            }

            // The Robots check above guarantees this is never true here.
            IsRobot.Set(false);
            var isReconKind = typeInfo.KindId == TroopsKindId.Recon;
            ShowAttack.Set(!isReconKind);
            // The recon bar and ColorId both use 1 for recon and 0 for everything else, so a
            // binding can key on either value.
            ReconAttackerBar.Set(isReconKind ? 1 : 0);

            // Only types with SupportParameters are treated as strike-group leaders. That branch
            // fills attack and defence itself, so the plain path below must not run for them.
            if (typeInfo.SupportParameters != null)
            {
                SetStrategParams(user, typeInfo);
            }
            else
            {
                IsReconStrategist.Set(false);
                IsAttackingStrategist.Set(false);
                IsDefenceStrategist.Set(false);
                ShowStrategist.Set(false);
                SimpleAttackVisibility.Set(true);
                // This follows the same 1-for-recon rule as ReconAttackerBar. The leader cases set
                // it directly per kind.
                ColorId.Set(isReconKind ? 1 : 0);
                // Recon troops show intelligence in place of attack. Both use UnitWrapperReadOnly.UnitSource.Default,
                // so only training time depends on the source passed in.
                string attackString = isReconKind
                                          ? string.Format(
                                              "{0} {1}",
                                              Localizer.Instance.Localize(
                                                  "forms-formAdvisers_filter_intelligence"),
                                              user.EntityEffects.GetTroopStat(
                                                  _type.Id,
                                                  EntityStatKindId.TroopsIntelligence,
                                                  _isFormedHeroSquad)
                                                  .GetValueTextFormated(
                                                      _isOwn, UnitWrapperReadOnly.UnitSource.Default))
                                          : string.Format(
                                              "{0} {1}",
                                              Localizer.Instance.Localize(
                                                  "forms-formUnitDescription_attack"),
                                              user.EntityEffects.GetTroopStat(
                                                  _type.Id,
                                                  EntityStatKindId.TroopsAttack,
                                                  _isFormedHeroSquad)
                                                  .GetValueTextFormated(
                                                      _isOwn, UnitWrapperReadOnly.UnitSource.Default));
                AttackString.Set(attackString);
                SetUnitDefence(user);
            }

            // Runs for every type, leader or not, after the battle values are set.
            SetUnitNonBattleParameters(user);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the leader header, capacity, support group and a per-kind layout. Exactly one of
        /// the three strategist flags is set true for a known kind.
        /// </summary>
        private void SetStrategParams(UserReadContext user, TroopsTypeInfo typeInfo)
        {
            StrategistInfo.Set(
                string.Format(
                    "{0} {1}",
                    _type.Name,
                    Localizer.Instance.Localize("forms-unitInfo-strikeGroupInfo")));
            ShowStrategist.Set(true);
            // The stat is read as a float and cast to int, which drops any fractional part, so 4.9
            // shows as 4.
            StrategistUnitsCapacity.Set(
                (int)
                user.EntityEffects.GetTroopStat(
                    _type.Id, EntityStatKindId.StrategicCapacity, false).GetValue(_isOwn));
            // Each support type gets its own item holding the bonus this leader type gives it. The
            // list is rebuilt on every Set, so stale items from an earlier type do not survive.
            StrategistGroup.Set(
                user.Troops.GetStrategySupportTypes(_type).Select(
                    j =>
                        {
                            var item = new RelatedObjItemContext();
                            item.Set(
                                j, user.Troops.GetStrategySupportBonus(
                                    _type, (TroopsTypeId)j.Id));
                            return item;
                        }));

            // A leader whose kind is not Attacking, Defensive or Recon matches no case. Its attack
            // string, colour, visibility flags and defence values then keep whatever an earlier
            // Set left in them.
            switch (typeInfo.KindId)
            {
                case TroopsKindId.Attacking:
                    SimpleAttackVisibility.Set(false);
                    IsReconStrategist.Set(false);
                    IsAttackingStrategist.Set(true);
                    IsDefenceStrategist.Set(false);

                    var attack = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.TroopsAttack, _isFormedHeroSquad);
                    // The strategic maximum is read with the hero-squad flag forced to false. Only
                    // the base value depends on it.
                    var attackMax = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.StrategicMaxAttack, false);

                    // The colour ids match ReconAttackerBar: 0 for attack, 1 for recon.
                    ColorId.Set(0);

                    // The minimum is the current troop attack and the maximum is that attack plus
                    // the StrategicMaxAttack bonus. With an attack of 120 and a bonus of 30, the
                    // line reads "Min 120, Max 150", and StrategistMaxBonus below shows "+30".
                    AttackString.Set(
                        string.Format(
                            "{0}\n{1}{2}, {3}{4}",
                            Localizer.Instance.Localize("forms-formUnitDescription_attack"),
                            Localizer.Instance.Localize("forms-common_min_caption"),
                            attack.GetValueDetailedText(_isOwn, true, 1),
                            Localizer.Instance.Localize("forms-common_max_caption"),
                            attack.GetValue(_isOwn) + attackMax.GetValue(_isOwn)));

                    // Shows the same bonus value that is added into the maximum above, so both
                    // lines change together if StrategicMaxAttack changes.
                    StrategistMaxBonus.Set(
                        string.Format(
                            "+{0} {1}",
                            attackMax.GetValue(_isOwn),
                            Localizer.Instance.Localize("forms-unitInfo-strategistBonusAttackType")));

                    SetUnitDefence(user);
                    break;
                case TroopsKindId.Defensive:
                    // Defensive leaders keep the plain single-value attack line. Their min/max
                    // pairs are on defence instead.
                    SimpleAttackVisibility.Set(true);
                    IsReconStrategist.Set(false);
                    IsDefenceStrategist.Set(true);
                    IsAttackingStrategist.Set(false);

                    ColorId.Set(0);

                    AttackString.Set(
                        string.Format(
                            "{0} {1}",
                            Localizer.Instance.Localize("forms-formUnitDescription_attack"),
                            user.EntityEffects.GetTroopStat(
                                _type.Id, EntityStatKindId.TroopsAttack, _isFormedHeroSquad)
                                .GetValueTextFormated(_isOwn, UnitWrapperReadOnly.UnitSource.Default)));

                    var defFromInfantry = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.TroopsDefenseInfantry, _isFormedHeroSquad);
                    var defFromInfantryMax = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.StrategicMaxDefInfantry, false);
                    var defFromArmored = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.TroopsDefenseArmoured, _isFormedHeroSquad);
                    var defFromArmoredMax = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.StrategicMaxDefArmoured, false);
                    var defFromArtillery = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.TroopsDefenseArtillery, _isFormedHeroSquad);
                    var defFromArtilleryMax = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.StrategicMaxDefArtillery, false);
                    var defFromAir = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.TroopsDefenseAerospace, _isFormedHeroSquad);
                    var defFromAirMax = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.StrategicMaxDefAerospace, false);

                    // Each pair holds a detailed minimum and a maximum equal to the base value
                    // plus that defence's strategic bonus. With infantry defence at 80 and a bonus
                    // of 20, DefFromInfantry shows the detailed 80 and MaxDefFromInfantry shows
                    // 100. The attack line stays a single value here.
                    DefFromInfantry.Set(defFromInfantry.GetValueDetailedText(_isOwn, true, 1));
                    MaxDefFromInfantry.Set(
                        defFromInfantry.GetValue(_isOwn) + defFromInfantryMax.GetValue(_isOwn));
                    DefFromArmored.Set(defFromArmored.GetValueDetailedText(_isOwn, true, 1));
                    MaxDefFromArmored.Set(
                        defFromArmored.GetValue(_isOwn) + defFromArmoredMax.GetValue(_isOwn));
                    DefFromArtillery.Set(defFromArtillery.GetValueDetailedText(_isOwn, true, 1));
                    MaxDefFromArtillery.Set(
                        defFromArtillery.GetValue(_isOwn) + defFromArtilleryMax.GetValue(_isOwn));
                    DefFromAir.Set(defFromAir.GetValueDetailedText(_isOwn, true, 1));
                    MaxDefFromAir.Set(defFromAir.GetValue(_isOwn) + defFromAirMax.GetValue(_isOwn));
                    // Only the infantry bonus appears in the bonus line, even though each of the
                    // four defence maxima adds its own bonus kind.
                    StrategistMaxBonus.Set(
                        string.Format(
                            "+{0} {1}",
                            defFromInfantryMax.GetValue(_isOwn),
                            Localizer.Instance.Localize("forms-unitInfo-strategistBonusDefenseType")));
                    break;
                case TroopsKindId.Recon:
                    SimpleAttackVisibility.Set(false);
                    IsReconStrategist.Set(true);
                    IsAttackingStrategist.Set(false);
                    IsDefenceStrategist.Set(false);

                    var intelligence = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.TroopsIntelligence, _isFormedHeroSquad);
                    var intelligenceMax = user.EntityEffects.GetTroopStat(
                        _type.Id, EntityStatKindId.StrategicMaxIntelligence, _isFormedHeroSquad);

                    ColorId.Set(1);

                    AttackString.Set(
                        string.Format(
                            "{0}\n{1}{2}, {3}{4}",
                            Localizer.Instance.Localize("forms-formAdvisers_filter_intelligence"),
                            Localizer.Instance.Localize("forms-common_min_caption"),
                            intelligence.GetValueDetailedText(_isOwn, true, 1),
                            Localizer.Instance.Localize("forms-common_max_caption"),
                            intelligence.GetValue(_isOwn) + intelligenceMax.GetValue(_isOwn)));

                    StrategistMaxBonus.Set(
                        string.Format(
                            "+{0} {1}",
                            intelligenceMax.GetValue(_isOwn),
                            Localizer.Instance.Localize("forms-unitInfo-strategistBonusReconType")));

                    // Recon and Attacking leaders show the plain defence values. Only the
                    // Defensive case writes min/max defence.
                    SetUnitDefence(user);
                    break;
            }
        }

        /// <summary>
        /// Fills the stats that do not depend on leader status.
        /// </summary>
        private void SetUnitNonBattleParameters(UserReadContext user)
        {
            Speed.Set(
                user.EntityEffects.GetTroopStat(
                    _type.Id, EntityStatKindId.TroopsSpeed, _isFormedHeroSquad)
                    .GetValueTextFormated(_isOwn, UnitWrapperReadOnly.UnitSource.Default));
            Capacity.Set(
                user.EntityEffects.GetTroopStat(
                    _type.Id, EntityStatKindId.TroopsResourcesCapacity, _isFormedHeroSquad)
                    .GetValueTextFormated(_isOwn, UnitWrapperReadOnly.UnitSource.Default));
            // Consumption and training time are read with the hero-squad flag false, unlike speed
            // and capacity.
            Consumption.Set(
                user.EntityEffects.GetTroopStat(
                    _type.Id, EntityStatKindId.TroopsConsumption, false)
                    .GetValueTextFormated(_isOwn, UnitWrapperReadOnly.UnitSource.Default));
            // Training time alone is formatted with the caller's UnitWrapperReadOnly.UnitSource, and only its popup
            // passes that source on.
            TrainingTime.Set(
                user.EntityEffects.GetTroopStat(
                    _type.Id, EntityStatKindId.TroopsTrainingTime, false)
                    .GetValueTextFormated(_isOwn, _unitSource));
        }

        /// <summary>
        /// Writes single formatted defence values into the Def* properties. The Max* defence
        /// properties are left untouched here.
        /// </summary>
        private void SetUnitDefence(UserReadContext user)
        {
            DefFromInfantry.Set(
                user.EntityEffects.GetTroopStat(
                    _type.Id, EntityStatKindId.TroopsDefenseInfantry, _isFormedHeroSquad)
                    .GetValueTextFormated(_isOwn, UnitWrapperReadOnly.UnitSource.Default));
            DefFromArmored.Set(
                user.EntityEffects.GetTroopStat(
                    _type.Id, EntityStatKindId.TroopsDefenseArmoured, _isFormedHeroSquad)
                    .GetValueTextFormated(_isOwn, UnitWrapperReadOnly.UnitSource.Default));
            DefFromArtillery.Set(
                user.EntityEffects.GetTroopStat(
                    _type.Id, EntityStatKindId.TroopsDefenseArtillery, _isFormedHeroSquad)
                    .GetValueTextFormated(_isOwn, UnitWrapperReadOnly.UnitSource.Default));
            DefFromAir.Set(
                user.EntityEffects.GetTroopStat(
                    _type.Id, EntityStatKindId.TroopsDefenseAerospace, _isFormedHeroSquad)
                    .GetValueTextFormated(_isOwn, UnitWrapperReadOnly.UnitSource.Default));
        }

        #endregion

        #region User events

        /// <summary>
        /// Opens the intelligence breakdown for recon types and the attack breakdown for the rest,
        /// matching the label that Set chose.
        /// </summary>
        public void OnAttackClick()
        {
            AppViewModel.OverlayForms.Open(
                PopupType.DetailedStatsPopup,
                new DetailedStatsPopupContext.State()
                {
                    InfoType = _type.TroopsInfo.KindId
                               == TroopsKindId.Recon
                                   ? DetailedStatsPopupContext.InfoPopupType.Intelligence
                                   : DetailedStatsPopupContext.InfoPopupType.AttackLevel,
                    TroopSot = _type,
                    TroopsOwnerType = _troopsOwnerType,
                    IsHeroSquadUnitInfo = _isFormedHeroSquad
                });
        }

        public void OnDefFromInfantryClick()
        {
            AppViewModel.OverlayForms.Open(
                PopupType.DetailedStatsPopup,
                new DetailedStatsPopupContext.State()
                {
                    InfoType = DetailedStatsPopupContext.InfoPopupType.DefFromInfantry,
                    TroopSot = _type,
                    TroopsOwnerType = _troopsOwnerType,
                    IsHeroSquadUnitInfo = _isFormedHeroSquad
                });
        }

        public void OnDefFromArmoredClick()
        {
            AppViewModel.OverlayForms.Open(
                PopupType.DetailedStatsPopup,
                new DetailedStatsPopupContext.State()
                {
                    InfoType = DetailedStatsPopupContext.InfoPopupType.DefFromArmored,
                    TroopSot = _type,
                    TroopsOwnerType = _troopsOwnerType,
                    IsHeroSquadUnitInfo = _isFormedHeroSquad
                });
        }

        public void OnDefFromArtilleryClick()
        {
            AppViewModel.OverlayForms.Open(
                PopupType.DetailedStatsPopup,
                new DetailedStatsPopupContext.State()
                {
                    InfoType = DetailedStatsPopupContext.InfoPopupType.DefFromArtillery,
                    TroopSot = _type,
                    TroopsOwnerType = _troopsOwnerType,
                    IsHeroSquadUnitInfo = _isFormedHeroSquad
                });
        }

        public void OnDefFromAirClick()
        {
            AppViewModel.OverlayForms.Open(
                PopupType.DetailedStatsPopup,
                new DetailedStatsPopupContext.State()
                {
                    InfoType = DetailedStatsPopupContext.InfoPopupType.DefFromAir,
                    TroopSot = _type,
                    TroopsOwnerType = _troopsOwnerType,
                    IsHeroSquadUnitInfo = _isFormedHeroSquad
                });
        }

        private void OnTroopsSpeedClick()
        {
            AppViewModel.OverlayForms.Open(
                PopupType.DetailedStatsPopup,
                new DetailedStatsPopupContext.State()
                {
                    InfoType = DetailedStatsPopupContext.InfoPopupType.TroopsSpeed,
                    TroopSot = _type,
                    TroopsOwnerType = _troopsOwnerType,
                    IsHeroSquadUnitInfo = _isFormedHeroSquad
                });
        }

        private void OnCapacityClick()
        {
            AppViewModel.OverlayForms.Open(
                PopupType.DetailedStatsPopup,
                new DetailedStatsPopupContext.State()
                {
                    InfoType = DetailedStatsPopupContext.InfoPopupType.TroopsCapacity,
                    TroopSot = _type,
                    TroopsOwnerType = _troopsOwnerType,
                    IsHeroSquadUnitInfo = _isFormedHeroSquad
                });
        }

        /// <summary>
        /// The only popup state that carries UnitWrapperReadOnly.UnitSource, matching the training-time text formatted
        /// with _unitSource.
        /// </summary>
        private void OnTrainingTimeClick()
        {
            AppViewModel.OverlayForms.Open(
                PopupType.DetailedStatsPopup,
                new DetailedStatsPopupContext.State()
                {
                    InfoType = DetailedStatsPopupContext.InfoPopupType.TroopsTrainingTime,
                    TroopSot = _type,
                    TroopsOwnerType = _troopsOwnerType,
                    UnitSource = _unitSource,
                    IsHeroSquadUnitInfo = _isFormedHeroSquad
                });
        }

        private void OnConsumptionClick()
        {
            AppViewModel.OverlayForms.Open(
                PopupType.DetailedStatsPopup,
                new DetailedStatsPopupContext.State()
                {
                    InfoType = DetailedStatsPopupContext.InfoPopupType.TroopsConsumption,
                    TroopSot = _type,
                    TroopsOwnerType = _troopsOwnerType,
                    IsHeroSquadUnitInfo = _isFormedHeroSquad
                });
        }

        #endregion
    }
}
