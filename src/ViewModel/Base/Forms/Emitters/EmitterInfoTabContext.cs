/*
 * Fills an emitter's info tab with the tower's level, influence radius, defence bonus, antigen
 * stock and progress towards the next upgrade, and handles sending resources and antigen from it.
 * Set stores the location id, and Refresh reads the cached location and static tower data on
 * location or alliance changes. Refresh also computes _upgradeCost, one hundredth of the next
 * level's price without gold. OnSendResources compares that cost against the user's resources, and
 * ContributeResourcesCallback sends it. Both send actions refresh the tab or open a follow-up form
 * only after their server command succeeds.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Towers.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Emitters
{
    public class EmitterInfoTabContext : RefreshableContext
    {
        public readonly IntProperty ImageIndex = new IntProperty();
        public readonly StringProperty Level = new StringProperty();
        public readonly StringProperty InfluenceRadius = new StringProperty();
        public readonly StringProperty DefenceBonus = new StringProperty();
        public readonly DoubleProperty AntigenCount = new DoubleProperty();
        public readonly DoubleProperty AntigenMaxCount = new DoubleProperty();
        public readonly StringProperty AntigenCountString = new StringProperty();
        public readonly FloatProperty AntigenOccupancy = new FloatProperty();
        public readonly FloatProperty Upgrades = new FloatProperty();
        public readonly DoubleProperty UpgradesMax = new DoubleProperty();
        public readonly StringProperty UpgradeDescription = new StringProperty();
        public readonly StringProperty SentResourcesString = new StringProperty();
        public readonly BoolProperty IsMaxLevel = new BoolProperty();
        public readonly BoolProperty IsSendAntigenAvailable = new BoolProperty();
        public readonly BoolProperty ShowSendAntigenButton = new BoolProperty();
        public readonly ResourcesContext UpgradeCost = new ResourcesContext();

        /// <summary>
        /// One contribution step: one hundredth of the next level's price with gold cleared. It is
        /// set only in Refresh, and only while the tower is below max level.
        /// </summary>
        private Resources _upgradeCost;
        private long _id;

        public EmitterInfoTabContext()
        {
            // void
        }

        /// <summary>
        /// Calls with an unchanged id do nothing, so the parent form can pass the id on every
        /// refresh without forcing extra refreshes.
        /// </summary>
        public void Set(long locationId)
        {
            if (_id == locationId)
            {
                return;
            }
            _id = locationId;
            MarkAsDirty();
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Locations.LocationsChanged);
            Subscriber.Enable(user.Alliance.OnChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            var location = user.Locations.CachedLocations.Find(x => _id == x.Id);
            // A tower missing from the cache, e.g. lost or not yet loaded, keeps the last values.
            if (location == null)
                return;
            var towerData = location.GameData.TowerData;
            var staticTowerData = StaticData.Current.TowerData;

            var levelString = Localizer.Instance.Localize("forms-emitterInfo_infoTab_level", towerData.Level, staticTowerData.MaximumTowerLevel);
            ImageIndex.Set(towerData.Level);
            Level.Set(string.Format("{0} {1}", location.GameData.Name, levelString));
            InfluenceRadius.Set(Localizer.Instance.Localize("forms-formRadar_grouopRadar_distance", LocationsHelper.GetTowerInfluenceRadius(towerData.Level)));
            DefenceBonus.Set(string.Format("{0}%", LocationsHelper.GetTowerDefenceBonus(towerData.Level)));

            UpgradeDescription.Set(string.Format("{0} {1}", Localizer.Instance.Localize("forms-formTechInfo-upgradeTitle"), Localizer.Instance.Localize("UnitMapTooltip_level", towerData.Level + 1)));

            // UpgradePrice is indexed by level minus one, so the tower is at max when its level is
            // one more than the array length. With 4 prices, level 5 is max and level 3 uses
            // UpgradePrice[2].
            IsMaxLevel.Set(towerData.Level - 1 == staticTowerData.UpgradePrice.Length);

            if (!IsMaxLevel)
            {
                // Scaling by 0.01 makes the cost one step out of 100. Gold is removed so that a
                // step never asks for it.
                _upgradeCost = Resources.Scale(staticTowerData.UpgradePrice[towerData.Level - 1].Clone(), 0.01);
                _upgradeCost.GoldMoney = 0;
                UpgradeCost.Set(_upgradeCost, userCtx: user);
            }

            // Progress is the tower's stored money divided by one step's money, rounded. With a
            // 10000 price the step is 100, so 4520 stored money shows 45/100. Max level always
            // shows 100.
            var resourcesLvl = IsMaxLevel ? 100 : (int)Math.Round(towerData.Resources.Money / _upgradeCost.Money);
            SentResourcesString.Set(string.Format("{0}/{1} {2}", IsMaxLevel ? 100 : resourcesLvl, 100, Localizer.Instance.Localize("forms-formConculate_groupMyAlliance_tabMyAllianceInvites_sent")));
            Upgrades.Set(resourcesLvl);
            UpgradesMax.Set(100);

            AntigenCount.Set(towerData.Antigen);
            // Antigen limits are also indexed by level minus one. Occupancy is stock divided by
            // limit, and sending counts as available only above a small threshold.
            AntigenMaxCount.Set(staticTowerData.AntigenLimitByLevel[towerData.Level - 1]);
            AntigenCountString.Set(towerData.AntigenToMaxAntigenString);
            AntigenOccupancy.Set((float)towerData.Antigen / (float)staticTowerData.AntigenLimitByLevel[towerData.Level - 1]);
            IsSendAntigenAvailable.Set(Math.Abs(AntigenOccupancy.Value) > 0.0001f);

            // Only alliance leaders and deputies see the send antigen button.
            ShowSendAntigenButton.Set(user.Alliance.UserRankId == AllianceMemberRankId.Leader || user.Alliance.UserRankId == AllianceMemberRankId.Deputy);
        }

        public void OnSendResources()
        {
            Resources userResources;
            using (var user = AppModel.ReadUser())
            {
                if (!CheckAlliance(user))
                {
                    return;
                }
                userResources = user.Resources.Raw.Clone();
            }

            // With enough resources, the step is contributed directly. Otherwise the missing
            // amount goes to a popup that calls the same callback with its own arguments.
            if (userResources.GreaterOrEquals(_upgradeCost))
            {
                ContributeResourcesCallback();
            }
            else
            {
                // When the step costs no gold, the user's gold is cleared so it takes no part in
                // the missing amount.
                if ((int)_upgradeCost.GoldMoney == 0)
                {
                    userResources.GoldMoney = 0;
                }
                var missingResources = _upgradeCost.Clone().Substract(userResources);
                MiniBankHelper.ShowMissingResourcesPopup(missingResources, ContributeResourcesCallback);
            }
        }

        /// <summary>
        /// Sends the id, the step cost and any values from the missing resources popup. On success,
        /// the tab is marked dirty to show the new progress.
        /// </summary>
        private void ContributeResourcesCallback(Resources missingResources = null, Resources resourcesPrice = null)
        {
            new ContributeResourcesCmd(_id, _upgradeCost, missingResources, resourcesPrice)
                .IfOk(cmd => MarkAsDirty()).Execute();
        }

        public void OnSendAntigen()
        {
            // An empty antigen stock gets a message box instead of the send form.
            if (AntigenOccupancy == 0)
            {
                AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-emitterInfo-noAntigen"), DialogResult.Ok);
                return;
            }

            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                var ids = user.Alliance.Towers.OccupiedTowerIds.ToList();
                // Sending antigen needs at least two occupied alliance towers. Those towers are
                // loaded as own locations before the send form opens for this location.
                if (ids.Count < 2)
                {
                    AppModel.Notifications.Push("controls-antigen_transmit_need_one_more_emitter");
                    return;
                }

                new GetOwnLocationsCmd(ids)
                    .IfOk(cmd => AppViewModel.Forms.Open(FormType.SendAntigenForm, new SendAntigenContext.State { LocationId = _id }))
                    .Execute();
            }
        }

        /// <summary>
        /// Trainees, and members whose alliance achievements were not granted, get a notification
        /// and false; everyone else passes.
        /// </summary>
        private bool CheckAlliance(UserReadContext user)
        {
            if (user.Alliance.CurrentMember.RankId == AllianceMemberRankId.Trainee)
            {
                AppModel.Notifications.Push("forms-emitterInfo_emmiterTab_CurrentMemberIsTrainee");
                return false;
            }

            if (!user.Alliance.AchievementsWereGranted)
            {
                AppModel.Notifications.Push("forms-emitterInfo_emmiterTab_notEnoughTimeInAlliance");
                return false;
            }

            return true;
        }
    }
}
