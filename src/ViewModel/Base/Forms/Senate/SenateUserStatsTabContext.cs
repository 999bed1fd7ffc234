using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Forms.Senate
{
    /// <summary>
    /// Senate tab showing one user's sector statistics: identity, alliance, army power, defence,
    /// diplomacy, resource stocks, mining rates and boost timers. The user id is fixed in
    /// Initialize, and every refresh reads that user's note.
    /// </summary>
    public class SenateUserStatsTabContext : RefreshableContext
    {
        private const string PerHour = "forms-formSenate_sectorStatisticsControl_value_per_hour";
        private UserNote _userNote;
        private long _userId;

        public readonly AvatarContext AvatarContext = new AvatarContext();

        public readonly StringProperty UserName = new StringProperty();
        public readonly StringProperty SectorName = new StringProperty();
        public readonly StringProperty MapPos = new StringProperty();

        public readonly BoolProperty ShowAchievementsPart = new BoolProperty();

        public readonly BoolProperty HasAnAlliance = new BoolProperty();
        public readonly StringProperty RankIcon = new StringProperty();
        public readonly StringProperty RankString = new StringProperty();
        public readonly StringProperty AllianceName = new StringProperty();

        public readonly StringProperty NewSectorName = new StringProperty();
        public readonly BoolProperty ChangingInProgress = new BoolProperty();

        public readonly LongProperty TotalAttack = new LongProperty();
        public readonly LongProperty TotalDefence = new LongProperty();
        public readonly LongProperty TotalRecon = new LongProperty();
        public readonly LongProperty TotalUnitsCount = new LongProperty();

        public readonly StringProperty UraniumLogisticBonus = new StringProperty();
        public readonly StringProperty TitaniteLogisticBonus = new StringProperty();
        public readonly StringProperty MoneyLogisticBonus = new StringProperty();

        public readonly StringProperty MoneyExps = new StringProperty();
        public readonly StringProperty CleanMoneyExps = new StringProperty();
        public readonly StringProperty MoneyFinancialCorporationBonus = new StringProperty();

        public readonly StringProperty MoneyResultValue = new StringProperty();
        public readonly IntProperty MoneyResultValueColor = new IntProperty();

        //Миннинг ресурсов, ресурсов в час
        public readonly StringProperty TotalMoneySpeed = new StringProperty();
        public readonly StringProperty MoneySpeed = new StringProperty();
        public readonly StringProperty TitaniteSpeed = new StringProperty();
        public readonly StringProperty UraniumSpeed = new StringProperty();
        public readonly StringProperty SilverSpeed = new StringProperty();

        //ресурсы, всего_ресурсов
        public readonly StringProperty Money = new StringProperty();
        public readonly StringProperty Titanite = new StringProperty();
        public readonly StringProperty Uranium = new StringProperty();
        public readonly StringProperty Bioplasm = new StringProperty();
        public readonly StringProperty Silver = new StringProperty();

        //Прогрессбар для ресурсов
        public readonly FloatProperty MoneyProgress = new FloatProperty();
        public readonly FloatProperty TitaniteProgress = new FloatProperty();
        public readonly FloatProperty UraniumProgress = new FloatProperty();
        public readonly FloatProperty BioplasmProgress = new FloatProperty();
        public readonly FloatProperty SilverProgress = new FloatProperty();

        public readonly StringProperty MoneyBoostTime = new StringProperty();
        public readonly StringProperty UraniumBoostTime = new StringProperty();
        public readonly StringProperty TitaniteBoostTime = new StringProperty();
        public readonly StringProperty SilverBoostTime = new StringProperty();

        //Бонус от технологий
        public readonly StringProperty UraniumTechnologiesBonus = new StringProperty();
        public readonly StringProperty TitaniteTechnologiesBonus = new StringProperty();

        //Бонус от фабрик
        public readonly StringProperty UraniumRigBonus = new StringProperty();
        public readonly StringProperty TitaniteRigBonus = new StringProperty();
        public readonly StringProperty UraniumPreparationFactoryBonus = new StringProperty();
        public readonly StringProperty MetallurgicalComplexBonus = new StringProperty();
        public readonly StringProperty FinancialCorporationBonus = new StringProperty();

        public readonly StringProperty SectorDefenceBonus = new StringProperty();
        public readonly StringProperty WallsDefence = new StringProperty();
        public readonly StringProperty RobotsDefence = new StringProperty();
        public readonly StringProperty TurretsDefence = new StringProperty();
        public readonly StringProperty SectorDefence = new StringProperty();
        public readonly StringProperty DecorDefence = new StringProperty();
        public readonly StringProperty FullDefence = new StringProperty(); 

        public readonly StringProperty SectorIntelligenceDefenceBonus = new StringProperty();
        public readonly LongProperty Allies = new LongProperty();
        public readonly LongProperty Enemies = new LongProperty();

        protected override void Initialize(UserReadContext user)
        {
            _userId = user.Id;
            ShowAchievementsPart.Set(true);
        }

        protected override void Refresh(UserReadContext user)
        {
            // StaticData is only required while the app model is active. When it is inactive, the
            // refresh goes on without it.
            if (AppModel.IsActive && StaticData.Current == null)
                throw new InvalidOperationException("Cannot init UserInfo without StaticData");
            // _userId is only assigned in Initialize, so Initialize must run before the first
            // Refresh. Otherwise the id is still zero and this throws.
            if (_userId <= 0)
                throw new InvalidOperationException("CurrentState is zero");
            SetCommonUserInfo();
            SetCurrentUserInfo(user);
            SetUnitsStats(user);
        }

        /// <summary>
        /// A normalized refresh only rewrites the time-dependent values: the money rate, stocks,
        /// fill ratios and boost timers. Names, alliance, defence and army power keep their last
        /// values until a full Refresh.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user)
        {
            SetDynamicData(user);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.EnableOnNormalized(user);
            // OnUserInfoChanged covers sector-level changes such as name and defence data.
            // Building, troop, boost and effect events each trigger a refresh so the derived stats
            // stay current.
            Subscriber.Enable(user.Sector.OnUserInfoChanged);
            Subscriber.Enable(user.Experience.OnChanged);
            Subscriber.Enable<SceneObject>(user.Sector.OnBuildingFinished);
            Subscriber.Enable<SceneObject>(user.Sector.OnBuildingsRemoved);
            Subscriber.Enable(user.Sector.OnUserInfoChanged);
            Subscriber.Enable<Troops>(user.Troops.OnTroopsChanged);
            Subscriber.Enable(user.Troops.OnLossesChanged);
            Subscriber.Enable(user.Construction.ResourceMiningBoostsChanged);
            // NoteChanged fires for any user's note. The filter refreshes this tab only when the
            // note belongs to the user being shown.
            Subscriber.Enable<long>(AppModel.UserNotes.NoteChanged, (n) => n == _userId);
            Subscriber.Enable(user.EntityEffects.OnChanged);
        }

        #region General
        private void SetCurrentUserInfo(UserReadContext user)
        {
            SetAllianceData(user);
            UpdateSectorDefence(user);
            UpdateIntelligenceDefence(user);
            UpdateResources(user);
            UpdateDiplomacy(user);
            SetDynamicData(user);
        }

        private void SetCommonUserInfo()
        {
            // When the app model is inactive, the note-based fields (name, sector, avatar,
            // position) are left as they were.
            if (!AppModel.IsActive)
                return;
            _userNote = AppModel.UserNotes[_userId];
            UserName.Set(_userNote.UserName);
            UpdateSectorName();
            AvatarContext.Set(_userNote);
            // The position text is written only when the note has a map position. Without one,
            // MapPos keeps its previous value.
            if (_userNote.MapPos != null)
                MapPos.Set(string.Format("x: {0}; y: {1}", _userNote.MapPos.X, _userNote.MapPos.Y));
        }

        private void SetAllianceData(UserReadContext user)
        {
            // Without an alliance, the method returns before any alliance field is written.
            if (!user.Alliance.HasAlliance)
                return;
            HasAnAlliance.Set(true);
            // The localized rank name is set only when a rank id exists. The icon line below still
            // runs, falling back to rank 0.
            if (user.Alliance.UserRankId.HasValue)
                RankString.Set(Assets.Model.Base.Common.Localization.Localizer.Instance.Localize(AppModel.AllianceMemberRank.GetRankNameKey(user.Alliance.UserRankId.Value)));

            // Rank ids map to icons by integer division by ten, so rank 30 gives "clan_rank_03"
            // and rank 35 also gives "clan_rank_03". With no rank id, GetValueOrDefault yields 0,
            // giving "clan_rank_00".
            RankIcon.Set(String.Format("clan_rank_0{0}", (int)user.Alliance.UserRankId.GetValueOrDefault() / 10));
            AllianceName.Set(user.Alliance.Name);
        }

        private void UpdateSectorName()
        {
            SectorName.Set(_userNote.SectorName);
        }

        private void SetUnitsStats(UserReadContext user)
        {
            //Боевая мощь армии
            var units = TroopsFilterHelper.GetFilteredTroops(user, TroopsFilterCategories.ThisUserAll, new TroopsFilterHelper.FilterSettings { OwnerId = user.Id });
            // The filtered per-type counts are wrapped in a Troops object so that the shared power
            // calculation and Capacity can be reused.
            var troops = new Troops { CountByType = units };
            // Power is read per kind, so the result must contain the attacking, defensive and
            // recon keys.
            var power = user.EntityEffects.CalculateTroopsPower(troops, user.Id);
            TotalAttack.Set(power[TroopsKindId.Attacking]);
            TotalDefence.Set(power[TroopsKindId.Defensive]);
            TotalRecon.Set(power[TroopsKindId.Recon]);
            //Количество юнитов
            TotalUnitsCount.Set(troops.Capacity());
        }

        private void UpdateDiplomacy(UserReadContext user)
        {
            Allies.Set(user.KnownUsers.FilterContacts(KnownUserWrapperReadOnly.ContactsFilter.Friends).AotCount());
            Enemies.Set(user.KnownUsers.FilterContacts(KnownUserWrapperReadOnly.ContactsFilter.Enemies).AotCount());
        }

        private void UpdateSectorDefence(UserReadContext user)
        {
            // Only effects that are currently active count toward the displayed sector defence
            // bonus.
            SectorDefenceBonus.Set(user.EntityEffects.GetSectorStat(EntityStatKindId.SectorDefense).GetBonusFromEffectsText(EntityEffectsManager.StatEffectsByActivation.Active));
        }

        private void UpdateIntelligenceDefence(UserReadContext user)
        {
            SectorIntelligenceDefenceBonus.Set(user.Sector.GetSectorIntelligenceDefence());
        }

        private void UpdateResources(UserReadContext user)
        {
            var localizator = Assets.Model.Base.Common.Localization.Localizer.Instance;
            // Each rate is the detailed stat text inserted into the per-hour localization
            // template.
            UraniumSpeed.Set(localizator.Localize(PerHour, user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningUranium).GetValueDetailedText()));
            TitaniteSpeed.Set(localizator.Localize(PerHour, user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningTitanite).GetValueDetailedText()));
            SilverSpeed.Set(localizator.Localize(PerHour, user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningSilver).GetValueDetailedText()));
        }

        private void SetDynamicData(UserReadContext user)
        {
            MoneyResultValue.Set(Assets.Model.Base.Common.Localization.Localizer.Instance.Localize(PerHour, user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningMoney).GetValueDetailedText()));
            // Colour index 0 marks a negative money income and 1 marks anything else, so a rate of
            // exactly zero counts as positive.
            MoneyResultValueColor.Set(user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningMoney).GetValue() < 0 ? 0 : 1);

            double money = user.Resources.Raw.Money;
            double titanite = user.Resources.Raw.Titanite;
            double uranium = user.Resources.Raw.Uranium;
            double bioplasm = user.Resources.Raw.Biochips;
            double silver = user.Resources.Raw.Silver;
            
            double moneyLimit = user.Resources.ResourcesLimit.Money;
            double titaniteLimit = user.Resources.ResourcesLimit.Titanite;
            double uraniumLimit = user.Resources.ResourcesLimit.Uranium;
            double bioplasmLimit = user.Resources.ResourcesLimit.Biochips;
            double silverLimit = user.Resources.ResourcesLimit.Silver;

            // Stocks and limits are truncated to int for display. For example, 1234.9 money with a
            // 5000 limit shows "1234/5000".
            Money.Set($"{(int)money}/{(int)moneyLimit}");
            Titanite.Set(string.Format("{0}/{1}", (int)titanite, (int)titaniteLimit));
            Uranium.Set(string.Format("{0}/{1}", (int)uranium, (int)uraniumLimit));
            Bioplasm.Set(string.Format("{0}/{1}", (int)bioplasm, (int)bioplasmLimit));
            Silver.Set(string.Format("{0}/{1}", (int)silver, (int)silverLimit));

            // The fill ratio uses the untruncated doubles. For example, 2500 of 5000 gives 0.5,
            // and a stock above its limit gives a value over 1.
            MoneyProgress.Set((float) (money/moneyLimit));
            TitaniteProgress.Set((float) (titanite/titaniteLimit));
            UraniumProgress.Set((float) (uranium/uraniumLimit));
            BioplasmProgress.Set((float) (bioplasm/bioplasmLimit));
            SilverProgress.Set((float) (silver/silverLimit));

            // A timer text is written only for boost types present in the list. Boost types not
            // handled by the switch are ignored.
            foreach (var boost in user.ConstructionData.ResourceMiningBoosts)
            {
                switch (boost.TypeId)
                {
                    case BoostTypeId.ResourcesTitanite:
                        TitaniteBoostTime.Set($"{boost.LeftTime.GetDateTimeString(DateFormatModes.Full, false, false, false)})");
                        break;
                    case BoostTypeId.ResourcesUranium:
                        UraniumBoostTime.Set($"{boost.LeftTime.GetDateTimeString(DateFormatModes.Full, false, false, false)})");
                        break;
                    case BoostTypeId.ResourcesMoney:
                        MoneyBoostTime.Set($"{boost.LeftTime.GetDateTimeString(DateFormatModes.Full, false, false, false)})");
                        break;
                    case BoostTypeId.ResourcesSilver:
                        SilverBoostTime.Set($"{boost.LeftTime.GetDateTimeString(DateFormatModes.Full, false, false, false)})");
                        break;
                }
            }
        }
        #endregion

        #region Avatar
        public void OnGoogleAchievementsClick()
        {
            // The callback reports whether showing succeeded and whether access was granted. On
            // failure, a granted session gets the login-error message, and a refused one gets the
            // not-granted message.
            AppModel.Social.GooglePlay.TryShowAchievements((success, granted)=>
            {
                if (!success)
                {
                    AppViewModel.Dialogs.OpenMessageBox(
                            granted ? Assets.Model.Base.Common.Localization.Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceLoginError") : Assets.Model.Base.Common.Localization.Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceNotGranted"), DialogResult.Ok,
                            true);
                }
            });
        }
        #endregion

        #region Actions
        public void OnCreditsInfoClick()
        {
            // Every info button opens the same detailed stats popup. Only the InfoType passed in
            // the state differs.
            AppViewModel.OverlayForms.Open(PopupType.DetailedStatsPopup, new DetailedStatsPopupContext.State {InfoType = DetailedStatsPopupContext.InfoPopupType.Credits});
        }

        public void OnTitaniteInfoClick()
        {
            AppViewModel.OverlayForms.Open(PopupType.DetailedStatsPopup, new DetailedStatsPopupContext.State { InfoType = DetailedStatsPopupContext.InfoPopupType.Titanite });
        }

        public void OnUraniumInfoClick()
        {
            AppViewModel.OverlayForms.Open(PopupType.DetailedStatsPopup, new DetailedStatsPopupContext.State { InfoType = DetailedStatsPopupContext.InfoPopupType.Uranium });
        }

        public void OnSilverInfoClick()
        {
            AppViewModel.OverlayForms.Open(PopupType.DetailedStatsPopup, new DetailedStatsPopupContext.State { InfoType = DetailedStatsPopupContext.InfoPopupType.Silver });
        }

        public void OnAlliesInfoClick()
        {
            AppViewModel.OverlayForms.Open(PopupType.DetailedStatsPopup, new DetailedStatsPopupContext.State { InfoType = DetailedStatsPopupContext.InfoPopupType.Allies });
        }

        public void OnEnemiesInfoClick()
        {
            AppViewModel.OverlayForms.Open(PopupType.DetailedStatsPopup, new DetailedStatsPopupContext.State { InfoType = DetailedStatsPopupContext.InfoPopupType.Enemies });
        }

        public void OnSectorDefenseInfoClick()
        {
            AppViewModel.OverlayForms.Open(PopupType.DetailedStatsPopup, new DetailedStatsPopupContext.State { InfoType = DetailedStatsPopupContext.InfoPopupType.SectorDefense });
        }

        public void OnSectorReconInfoClick()
        {
            AppViewModel.OverlayForms.Open(PopupType.DetailedStatsPopup, new DetailedStatsPopupContext.State { InfoType = DetailedStatsPopupContext.InfoPopupType.SectorRecon });
        }

        public void OnSubmitSectorName()
        {
            // This compares the untrimmed text with the stored name, and trimming happens only
            // afterwards. A name that differs only by surrounding spaces still reaches the
            // profanity check and the command.
            if (_userNote.SectorName.Equals(SectorName.Value))
                return;
            string newSectorName = SectorName.Value.Trim();
            if(!Assets.Model.Base.Common.ProfanityFilter.ProfanityManager.CheckUserName(newSectorName))
            {
                AppModel.Notifications.Push("model-logic-errorManager-sectorInvalidName", NotificationGroupId.None);
                // When the name is rejected, the edit field is reset to the stored sector name so
                // the rejected text does not stay on screen.
                UpdateSectorName();
                return;
            }

            // ChangingInProgress is set when the command starts and cleared in IfFinished. It is
            // therefore cleared whether the command succeeds or not. The success box is the only
            // outcome-specific feedback here.
            new SetSectorNameCmd(newSectorName)
                .IfStarting(cmd =>
                {
                    ChangingInProgress.Set(true);
                })
                .IfOk(cmd =>
                {
                    AppViewModel.Dialogs.OpenMessageBox(
                            Assets.Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formSenate_ChangeName_popup"),
                            DialogResult.Ok, true);
                })
                .IfFinished(cmd =>
                {
                    ChangingInProgress.Set(false);
                })
                .Execute();
        }

        public void OnSelectAvatar()
        {
            if (!AppModel.IsActive)
                return;
            // The avatar picker opens only when the shown note belongs to the current user.
            // Viewing another player's stats does nothing here.
            bool userIsOur;
            // The user is read inside a using block and released before the popup opens. Only the
            // comparison result outlives the block.
            using (var user = AppModel.ReadUser())
                userIsOur = _userNote.Id == user.Id;
            if (userIsOur)
                AppViewModel.OverlayForms.Open(PopupType.SelectAvatarPopup, null);
        }

        public void BoostUranium()
        {
            // The user context is disposed before the boost popup opens. A positive uranium boost
            // value means a boost is already running, so a second one is refused with a
            // notification.
            using (var user = AppModel.EditUserOrUseCurrent())
            {
                if (user.ConstructionData.GetResourceMiningBoost(user).Uranium > 0)
                {
                    AppModel.Notifications.Push("model-logic-errorManager-boostResourceMiningBoostAlreadyActive", NotificationGroupId.Building);
                    return;
                }
            }

            AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(ResourceTypeId.Uranium));
        }
        public void BoostTitanite()
        {
            // Same rule as for uranium: a positive titanite boost blocks opening another.
            using (var user = AppModel.EditUserOrUseCurrent())
            {
                if (user.ConstructionData.GetResourceMiningBoost(user).Titanite > 0)
                {
                    AppModel.Notifications.Push("model-logic-errorManager-boostResourceMiningBoostAlreadyActive", NotificationGroupId.Building);
                    return;
                }
            }

            AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(ResourceTypeId.Titanite));
        }
        public void BoostCredits()
        {
            // Same rule for credits, which map to the Money resource type.
            using (var user = AppModel.EditUserOrUseCurrent())
            {
                if (user.ConstructionData.GetResourceMiningBoost(user).Money > 0)
                {
                    AppModel.Notifications.Push("model-logic-errorManager-boostResourceMiningBoostAlreadyActive", NotificationGroupId.Building);
                    return;
                }
            }

            AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(ResourceTypeId.Money));
        }
        public void BoostSilver()
        {
            // Same rule for silver.
            using (var user = AppModel.EditUserOrUseCurrent())
            {
                if (user.ConstructionData.GetResourceMiningBoost(user).Silver > 0)
                {
                    AppModel.Notifications.Push("model-logic-errorManager-boostResourceMiningBoostAlreadyActive", NotificationGroupId.Building);
                    return;
                }
            }

            AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(ResourceTypeId.Silver));
        }
        public void ConvertBioplasm()
        {
            using (var user = AppModel.EditUserOrUseCurrent())
            {
                // Only the existence of a bioreactor matters. The form opens without a specific
                // building, so the first match is enough.
                var bioreactor = user.Sector.GetBuildings(SceneObjectTypeId.BioReactor).FirstOrDefault();
                if (bioreactor == null)
                {
                    AppModel.Notifications.Push("notification-senate-noBioreactor", NotificationGroupId.Building);
                    return;
                }
            }

            AppViewModel.Forms.Open(FormType.BioreactorForm);
        }
        #endregion
    }
}
