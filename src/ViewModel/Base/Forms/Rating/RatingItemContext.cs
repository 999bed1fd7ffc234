/*
 * Holds the bindable state for one row of a rating list, which shows either a player or a clan.
 * Callers fill it through one of the Set overloads. These resolve the user or clan note, then hand
 * the points to SetCorrectPointsValue for formatting and the place to SetPlaceMode for display;
 * SetPrize adds reward data afterwards. Clan rows take their emblem from the cached
 * AppModel.AllianceNotes, and the same cache decides whether clan details can be opened. The user
 * level text only updates while the context is enabled, through a handler on the user note's
 * level.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;

namespace Assets.ViewModel.Base.Forms.Rating
{
    public class RatingItemContext : SimpleContext
    {
        /// <summary>
        /// Caps for the displayed place number. Past a cap the row shows the cap followed by a plus
        /// sign. The global cap applies when isUserRating is false, the own cap when it is true.
        /// </summary>
        private const int MaxGlboalRatingPlace = 10000;
        private const int MaxOwnRatingPlace = 999;

        public enum RatingIcon
        {
            Attack,
            Defense,
            Robber,
            Raid,
            Occupation,
        }
        /// <summary>
        /// The RatingItem overload of Set fills only one of UserNote or AllianceNote, depending on
        /// whether the row is a player or a clan.
        /// </summary>
        public readonly UserNoteContext UserNote = new UserNoteContext();
        public readonly AllianceNoteContext AllianceNote = new AllianceNoteContext();
        public readonly AllianceEmblemContext EmblemContext = new AllianceEmblemContext();

        public readonly StringProperty RatingName = new StringProperty();
        public readonly StringProperty ControllableArea = new StringProperty();
        public readonly StringProperty Points = new StringProperty();
        public readonly StringProperty Territory = new StringProperty();
        /// <summary>
        /// Starts as white and is only changed by SetWithGMColor.
        /// </summary>
        public readonly StringProperty GMColor = new StringProperty("FFFFFF");
        public readonly IntProperty Prize = new IntProperty();
        public readonly StringProperty PlaceNumber = new StringProperty();
        public readonly BoolProperty ShowCup = new BoolProperty();
        public readonly BoolProperty ShowPrize = new BoolProperty();
        public readonly IntProperty IconIndex = new IntProperty();
        public readonly IntProperty PlaceIndex = new IntProperty();
        public readonly IntProperty PlaceInt = new IntProperty();
        public readonly StringProperty UserLevel = new StringProperty();
        public readonly BoolProperty IsCurrentUser = new BoolProperty();
        public readonly BoolProperty IsForGM = new BoolProperty();
        public readonly BoolProperty CurrentUserAlliance = new BoolProperty();
        public readonly Collection<TrophyItemContext> GlobalMissionRatingRewardsList = new Collection<TrophyItemContext>();
        public readonly BoolProperty ShowGMItem = new BoolProperty();

        /// <summary>
        /// Set only for clan rows; OpenClanDetails reads it to find the cached note.
        /// </summary>
        public long AllianceId { get; protected set; }

        public void Set(string ratingName)
        {
            RatingName.Set(ratingName);
        }

        /// <summary>
        /// Fills the clan note with its action buttons hidden. The emblem is only replaced when the
        /// note is cached, so a reused context can keep an older emblem.
        /// </summary>
        public void Set(UserReadContext user, long allianceId)
        {
            AllianceId = allianceId;
            AllianceNote.Set(user, allianceId, hideButtons: true);
            var note = AppModel.AllianceNotes[allianceId];
            if (note != null)
            {
                EmblemContext.Set(note);
            }
        }

        /// <summary>
        /// Stores the color and raises IsForGM before the regular Set runs. Nothing in this class
        /// sets IsForGM back to false, so a reused context keeps the flag.
        /// </summary>
        public void SetWithGMColor(RatingItem item, int place, bool isPlayer, long? territory, string color)
        {
            GMColor.Set(color);
            IsForGM.Set(true);
            Set(item, place, isPlayer, territory);
        }

        /// <summary>
        /// For a clan whose note is not in AppModel.AllianceNotes, the emblem is left as it was,
        /// while points and place are still set for that row.
        /// </summary>
        public void Set(RatingItem item, int place, bool isPlayer, long? territory)
        {
            if (isPlayer)
            {
                UserNote.Set(item.EntityId);
                // Compares the user id that the note resolved, not the raw entity id, to flag the
                // player's own row.
                SetCurrentUser(UserNote.UserId == AppModel.UserId);
            }
            else
            {
                AllianceId = item.EntityId;
                // The read context is disposed as soon as the alliance note has been filled.
                using (var user = AppModel.ReadUser())
                    AllianceNote.Set(user, AllianceId, hideButtons: false);
                var note = AppModel.AllianceNotes[AllianceId];
                if (note != null)
                {
                    EmblemContext.Set(note);
                }
            }

            SetCorrectPointsValue(territory, item.Points, isPlayer);
            // Rows built here always use the global place cap, because isUserRating is passed as
            // false.
            SetPlaceMode(place, false);
        }

        /// <summary>
        /// Raid rows are always treated as player rows, with no territory, so points get the
        /// thousands formatting.
        /// </summary>
        public void Set(RatingItem item, int place, RatingType raidType)
        {
            UserNote.Set(item.EntityId);
            SetCorrectPointsValue(null, item.Points, true);
            SetPlaceMode(place, false);
        }

        public void SetCurrentUserAllianse(bool curAlliance)
        {
            CurrentUserAlliance.Set(curAlliance);
        }

        protected override void OnEnabled()
        {
            // Paired with the unsubscribe in OnDisabled so that repeated enable and disable cycles
            // do not stack handlers. UserLevel is only refreshed when the level changes while the
            // row is enabled.
            UserNote.Level.OnChange += OnUserLevelChanged;
        }

        protected override void OnDisabled()
        {
            UserNote.Level.OnChange -= OnUserLevelChanged;
        }

        /// <summary>
        /// Player points are shown in thousands once the value rounded to one decimal exceeds 1.
        /// For example, 2500 gives 2.5 plus the localized thousands suffix, while 1040 rounds to
        /// 1.0, which is not above 1, so "1040" is shown. For clans, a territory value takes
        /// priority over points.
        /// </summary>
        public void SetCorrectPointsValue(double? territory, long points, bool isPlayer = true)
        {
            if (isPlayer)
            {
                double q = points;
                q = Math.Round(q / 1000.0, 1);
                Points.Set(q > 1 ? string.Format("{0}{1}", q, Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formRating_shortening-thousand")) : string.Format("{0}", points));
            }
            else
            {
                Points.Set(territory != null ? Embassy.EmbassyItems.AllianceInfoHelper.GetAllianceOccupiedTerritoryString(territory.Value, false) : points.ToString());
            }
        }

        /// <summary>
        /// Places 1 to 3 select cup index 0 to 2 and leave PlaceNumber untouched. For other places
        /// the cup is hidden and the number is capped. For example, 1000 in the user rating shows
        /// "999+", and 10001 in a global list shows "10000+".
        /// </summary>
        public void SetPlaceMode(int place, bool isUserRating = true)
        {
            PlaceInt.Set(place);
            switch (place)
            {
                case 1:
                    PlaceIndex.Set(0);
                    ShowCup.Set(true);
                    break;
                case 2:
                    PlaceIndex.Set(1);
                    ShowCup.Set(true);
                    break;
                case 3:
                    PlaceIndex.Set(2);
                    ShowCup.Set(true);
                    break;
                default:
                    ShowCup.Set(false);
                    // Zero or a negative place is shown as unknown.
                    if (place <= 0)
                    {
                        PlaceNumber.Set("??");
                        return;
                    }

                    if (isUserRating && place > MaxOwnRatingPlace)
                    {
                        PlaceNumber.Set(string.Format("{0}{1}", MaxOwnRatingPlace, "+"));
                        return;
                    }

                    if (!isUserRating && place > MaxGlboalRatingPlace)
                    {
                        PlaceNumber.Set(string.Format("{0}{1}", MaxGlboalRatingPlace, "+"));
                        return;
                    }

                    PlaceNumber.Set(place);
                    break;
            }
        }

        public void OnUserLevelChanged()
        {
            UserLevel.Set(string.Format(Model.Base.Common.Localization.Localizer.Instance.Localize("controls-userProfileControl-userProfileControl_level"), UserNote.Level.Value));
        }

        /// <summary>
        /// A place of 0 leaves the prize fields as they were. Otherwise the place is converted to a
        /// zero-based index, so place 1 looks up index 0 in the weekly gold prize table.
        /// </summary>
        public void SetPrize(RatingType rType, int place)
        {
            if (place == 0)
            {
                return;
            }

            double? gm = Model.Base.Gameplay.Static.StaticData.GetWeeklyRatingGoldMoneyPrize(rType, place - 1);
            if (gm != null)
            {
                Prize.Set(Convert.ToInt32((double)gm));
            }

            // When no prize is found, the earlier Prize value stays, but ShowPrize hides it. A
            // prize of zero is also hidden.
            ShowPrize.Set(gm != null && (double)gm > 0);
        }

        public void SetPrize(UserPrize prize)
        {
            // A null prize leaves every prize field unchanged.
            if (prize == null)
            {
                return;
            }
            ShowPrize.Set(true);
            // Gold that is zero or negative is shown as 0.
            int goldToSet = prize.Resources.GoldMoney > 0 ? Convert.ToInt32(prize.Resources.GoldMoney) : 0; 
            Prize.Set(goldToSet);
            // The list is cleared first so that repeated calls replace the reward items instead of
            // appending to them.
            GlobalMissionRatingRewardsList.Clear();
            if (prize.Items != null)
                foreach (var item in prize.Items.Keys)
                {
                    Model.Base.Gameplay.Items.Data.ItemType type = Model.Base.Gameplay.Static.StaticData.Current.ItemTypesById[item];
                    var trophyItem = new TrophyItemContext();
                    trophyItem.SetItem(type, prize.Items[item]);
                    GlobalMissionRatingRewardsList.Add(trophyItem);
                }
            // The items block is shown only when at least one reward item was added.
            ShowGMItem.Set(GlobalMissionRatingRewardsList.Count > 0);
        }

        public void LockActionButton(AllianceNoteContext.ButtonType buttonType)
        {
            // Button types other than these two are ignored.
            switch (buttonType)
            {
                case AllianceNoteContext.ButtonType.JoinAcademy:
                    AllianceNote.LockJoinAllianceButton();
                    break;
                case AllianceNoteContext.ButtonType.SendRequest:
                    AllianceNote.LockSendRequestButton();
                    break;
            }
        }

        public void SetRatingIcon(int index)
        {
            IconIndex.Set(index);
        }

        public void SetCurrentUser(bool isCur)
        {
            IsCurrentUser.Set(isCur);
        }

        public void OnClick()
        {
            AppViewModel.Forms.Open(FormType.EmbassyForm, new Embassy.EmbassyContext.State() { TabToOpen = Embassy.EmbassyContext.Tab.BuildingInfo });
        }

        public void OpenClanDetails()
        {
            var clanNote =  AppModel.AllianceNotes[AllianceId];
            // Without a cached note for AllianceId, no form is opened.
            if (clanNote == null)
                return;
            AppViewModel.Forms.Open(FormType.ClanDescriptionForm, new Clans.ClanDescriptionFormContext.State() { AllianceId = AllianceId });
        }
    }
}
