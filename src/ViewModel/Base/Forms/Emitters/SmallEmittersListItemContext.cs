/*
 * Represents one emitter row, used both in plain emitter lists and in the antigen send form. The
 * two Set overloads store ids and flags and then call FillContext. FillContext resolves the
 * destination, and the source when one is given, from cached locations, falling back to alliance
 * tower notes and then a default map position. It fills the name with level, the coordinates and
 * the distance from the player. Own emitters also show upgrade progress and antigen, and in
 * send-form mode the row computes how much antigen arrives after the transfer penalty. Any
 * AntigenCount change reruns FillContext, which is how the send form updates every row.
 */
using System;
using System.Linq;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Forms.Emitters
{
    public class SmallEmittersListItemContext : RefreshableContext
    {
        private string _localizedLevel = Localizer.Instance.Localize("UnitMapTooltip_level");
        private string _localizedFromTo = Localizer.Instance.Localize("forms-formTradeGate_drawsOffersGroup_val_from_val");
        /// <summary>
        /// Color markup wrapped around a number; {0} receives the value.
        /// </summary>
        private string _imprColor = "[F5C242FF]{0}[-]";
        /// <summary>
        /// Post-penalty amount from the last send-form fill, read by SendAntigenContext when
        /// sending; null until first computed.
        /// </summary>
        public int? AntigenWithPenalty;
        /// <summary>
        /// When set, clicks go to this callback instead of opening the emitter info form.
        /// </summary>
        public Action<SmallEmittersListItemContext> OnItemClick;

        public readonly StringProperty EmitterName = new StringProperty();
        public readonly StringProperty Improvements = new StringProperty();
        public readonly StringProperty Antigen = new StringProperty();
        public readonly IntProperty WillBeDelivered = new IntProperty();
        public readonly StringProperty Distance = new StringProperty();
        public readonly CoordinatesContext Coordinates = new CoordinatesContext();
        public readonly TowerAvatarContext TowerAvatar = new TowerAvatarContext();
        public readonly BoolProperty Selected = new BoolProperty();
        public readonly DoubleProperty AntigenCount = new DoubleProperty();
        public readonly BoolProperty IsSendAntigenForm = new BoolProperty();
        public readonly BoolProperty IsOwnEmitter = new BoolProperty();

        public long DestId { get; private set; }
        public long SourceId { get; private set; }

        public SmallEmittersListItemContext()
        {

        }

        /// <summary>
        /// List mode: SourceId is not touched (zero on a new item), and no delivery is computed.
        /// </summary>
        public void Set(long destLocId, bool isOwn = false)
        {
            DestId = destLocId;
            IsSendAntigenForm.Set(false);
            IsOwnEmitter.Set(isOwn);
            FillContext();
        }

        /// <summary>
        /// Send-form mode; the row counts as own, so progress and antigen are shown too.
        /// </summary>
        public void Set(long sourceLocId, long destLocId, double antigenCount)
        {
            DestId = destLocId;
            SourceId = sourceLocId;
            AntigenCount.Set(antigenCount);
            IsSendAntigenForm.Set(true);
            IsOwnEmitter.Set(true);
            FillContext();
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.OnChanged);
            // Each AntigenCount change reruns FillContext, which reads the locations and notes
            // again.
            AntigenCount.OnChange += FillContext;
        }

        protected override void Refresh(UserReadContext user)
        {
            FillContext();
        }

        private void FillContext()
        {
            using (var user = AppModel.ReadUser())
            {
                var loc = user.Locations.CachedLocations.Find(location => DestId == location.Id);
                var src = user.Locations.CachedLocations.Find(location => SourceId == location.Id);
                var note = AppModel.LocationNotes.GetTowerNotes().FirstOrDefault(n => DestId == n.Id);
                var srcNote = AppModel.LocationNotes.GetTowerNotes().FirstOrDefault(n => SourceId == n.Id);
                // Fallback order: cached location, then tower note, then a default MapPos.
                var mapPos = loc != null ? loc.GameData.MapPos : note != null ? note.MapPos : new MapPos();
                var srcMapPos = src != null ? src.GameData.MapPos : srcNote != null ? srcNote.MapPos : new MapPos();
                // The source-to-destination distance feeds the penalty. The Distance text instead
                // measures from the player's position, rounded to two decimals.
                var distance = UnitWrapperReadOnly.GetDistance(srcMapPos, mapPos);
                var level = loc != null ? loc.GameData.TowerData.Level : note != null ? note.TowerInfo.Level : 0;
                var name = loc != null ? loc.GameData.Name : note != null ? note.Name : string.Empty;
                EmitterName.Set(string.Format("{0} {1}", name, string.Format(_localizedLevel, level)));
                Coordinates.Set(mapPos);
                Distance.Set(Localizer.Instance.Localize("forms-formRadar_itemRenderer_radarItemRendererView_distance", 
                    System.Math.Round(UnitWrapperReadOnly.GetDistance(user.MapPos, mapPos), 2)));
                if (IsOwnEmitter.Value && loc != null)
                {
                    var towerData = StaticData.Current.TowerData;
                    // Max level when level minus one equals the number of upgrade price entries;
                    // progress then reads 100 of 100.
                    var isMaxLevel = loc.GameData.TowerData.Level - 1 == towerData.UpgradePrice.Length;
                    // Takes 1% of the current level's upgrade cost and zeroes its GoldMoney, so
                    // Money divided by it gives a percentage. Example: a cost of 5000 money scales
                    // to 50, and a tower holding 2500 shows 50 of 100.
                    var scaledResources = isMaxLevel ? null : Resources.Scale(towerData.UpgradePrice[loc.GameData.TowerData.Level - 1].Clone(), 0.01);
                    if (scaledResources != null) scaledResources.GoldMoney = 0;
                    var per100people = isMaxLevel ? 100 : (int)System.Math.Round(loc.GameData.TowerData.Resources.Money / scaledResources.Money);
                    Improvements.Set(string.Format(_localizedFromTo, string.Format(_imprColor, per100people), string.Format(_imprColor, 100)));
                    Antigen.Set(loc.GameData.TowerData.AntigenToMaxAntigenString);
                }
                if (IsSendAntigenForm.Value)

                {
                    var srcLevel = src != null ? src.GameData.TowerData.Level : srcNote != null ? srcNote.TowerInfo.Level : 0;
                    // The penalty depends on the amount, the source-to-destination distance and
                    // both tower levels.
                    var penaltyPercentage = user.Locations.GetAntigenTransferPenalty(AntigenCount.Value, distance, srcLevel, level);
                    // Subtracts the penalty value and floors. Example: 100 sent with a penalty of
                    // 12.4 gives floor(87.6), so 87 is delivered.
                    WillBeDelivered.Set((int)System.Math.Floor((AntigenCount.Value - penaltyPercentage)));
                    AntigenWithPenalty = WillBeDelivered.Value;
                }
                // The avatar is filled only from a tower note, not from a cached location.
                if (note != null)
                    TowerAvatar.Set(note);
            }
        }

        public void OnClick()
        {
            if (OnItemClick != null)
                OnItemClick.Invoke(this);
            else
                AppViewModel.Forms.Open(FormType.EmitterInfoForm, new EmitterInfoContext.State { LocationId = DestId, NeedToGoBack = true });
        }
    }
}
