/*
 * Builds the bindable view-model contexts for the alliance wall: list rows for global events and
 * troops reviews, a base for the event detail forms, and rows for private requests for troops and
 * drawing parts. Each context keeps a wall message id, reads that message from user.Alliance.Wall,
 * and copies its fields into bindable properties. Contexts that subscribe to Wall.MessageChanged
 * are refreshed only when the changed id matches their own message. Click handlers open other
 * forms with a State object, or run AllianceWallRemoveCmd to remove the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Forms.TechInfo;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Forms;

namespace Assets.ViewModel.Base.Forms.Clans.ClanBoard {
    /// <summary>
    /// One list row per wall message, looked up by id on every refresh. A troops review gets a
    /// localized title and description; other types show the message's own title and its
    /// description after coordinate processing.
    /// </summary>
    public class GlobalEventItemContext : RefreshableContext {
        /// <summary>
        /// Holds the description text from the last Refresh, so OnMessageClick acts on that text.
        /// </summary>
        private readonly TextCoordinatesFinder _coordsFinder = new TextCoordinatesFinder();
        private readonly long _messageId;

        public readonly BoolProperty IsEventActive = new BoolProperty();
        public readonly BoolProperty IsMyRequest = new BoolProperty();
        public readonly IntProperty IconIndex = new IntProperty();
        public readonly StringProperty Title = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly IntProperty TypeId = new IntProperty();

        public GlobalEventItemContext(long messageId) {
            _messageId = messageId;
        }

        protected override void Subscribe(UserReadContext user) {
            // Only changes to this row's message trigger a Refresh.
            Subscriber.Enable<long>(user.Alliance.Wall.MessageChanged, id => _messageId == id);
        }

        protected override void Refresh(UserReadContext user) {
            // If the message is gone, the properties keep their last values.
            AllianceWallMessage item = user.Alliance.Wall.GetMessage(_messageId);
            if (item == null)
                return;

            TypeId.Set((int)item.TypeId);
            IsMyRequest.Set(item.CreatorId == AppModel.UserId);

            Title.Set(item.TypeId == WallMessageTypeId.TroopsReview ? Localizer.Instance.Localize("forms-clanForm_globalEventsItem_header") : item.Title);

            // time stays 0 when there is no EventTime or it is already past. For example, an event
            // 90 seconds ahead gives time 90 and IsEventActive false; a past or missing time gives
            // IsEventActive true.
            double time = 0.0;
            if (item.EventTime != null && DateTime.Compare(AppModel.ServerTime.UtcNow, (DateTime)item.EventTime) < 0)
                time = ((DateTime) item.EventTime - AppModel.ServerTime.UtcNow).TotalSeconds;
            IsEventActive.Set(time <= 0);

            IconIndex.Set((int)item.Icon);
            // SetText must run before GetProcessedString, which reads the text set here.
            _coordsFinder.SetText(item.Description);

            Description.Set(item.TypeId == WallMessageTypeId.TroopsReview
                ? Localizer.Instance.Localize("forms_clanForm_troopsReviewItemDescription", GetSpecificTroopsStr(item.RequestedTroopsKind))
                : _coordsFinder.GetProcessedString());
        }

        public void OnArrowClick() {
            // Any type other than the two below does nothing on click.
            switch ((WallMessageTypeId) TypeId.Value) {
                case WallMessageTypeId.GlobalEvent:
                    AppViewModel.Forms.Open(FormType.ClanBoardGlobalEventDetailsForm, new GlobalEventsContextBase.State { MessageId = _messageId });
                    break;
                case WallMessageTypeId.TroopsReview:
                    AppViewModel.Forms.Open(FormType.TroopsReviewForm, new GlobalEventsContextBase.State { MessageId = _messageId });
                    break;
            }
        }

        public void OnDeleteButtonClick() {
            new AllianceWallRemoveCmd(_messageId).Execute();
        }

        public void OnSendClick() {
            // Opens troop sending in review mode. RequestId links the troops sent to this message.
            AppViewModel.Forms.Open(FormType.SendTroopsForm, new SendTroopsContext.State {
                OwnerId = AppModel.UserId,
                FilterCategory = TroopsFilterCategories.TroopsReviewCreation,
                OrderId = TroopsOrderId.TroopsReview,
                MapObjectType = MapObjectTypeId.Alliance,
                ModeConfigurator = new AllianceSendForReviewModeConfigurator(),
                RequestId = _messageId,
                TitleKey = "forms-sendTroopsForm_troopsReview_header"
            });
        }

        public void OnMessageClick() {
            _coordsFinder.OnCoordsClick();
        }

        /// <summary>
        /// Checks each flag of the bit set separately, so several kinds can be listed. For example,
        /// Attacking|Recon gives the attack and intelligence labels joined by ", ". Null or no
        /// flags set gives an empty string.
        /// </summary>
        private string GetSpecificTroopsStr(TroopsKindToReview? kinds) {
            if (kinds == null)
                return string.Empty;

            List<string> kindsList = new List<string>();

            if ((kinds & TroopsKindToReview.Attacking) == TroopsKindToReview.Attacking)
                kindsList.Add(Localizer.Instance.Localize("forms-formChooseTroops_troops_kind_attack"));

            if ((kinds & TroopsKindToReview.Defensive) == TroopsKindToReview.Defensive)
                kindsList.Add(Localizer.Instance.Localize("forms-formChooseTroops_troops_kind_defense"));

            if ((kinds & TroopsKindToReview.Recon) == TroopsKindToReview.Recon)
                kindsList.Add(Localizer.Instance.Localize("forms-formChooseTroops_troops_kind_intelligence"));

            return string.Join(", ", kindsList.ToArray());
        }
    }

    /// <summary>
    /// Base for detail forms that show one wall message. Subclasses supply the message type that
    /// next/previous navigation walks through and the form type it reopens.
    /// </summary>
    public abstract class GlobalEventsContextBase : FormContext<GlobalEventsContextBase.State> {
        /// <summary>
        /// Latch set once the event has started: after that, UpdateTime returns at once, so the
        /// deletion countdown is computed a single time per form instance.
        /// </summary>
        private bool _isEventActive;

        protected abstract WallMessageTypeId MessageTypeId { get; }
        protected abstract FormType FormType { get; }

        public readonly BoolProperty CanModify = new BoolProperty();
        public readonly BoolProperty IsNextButtonEnabled = new BoolProperty();
        public readonly BoolProperty IsPrevButtonEnabled = new BoolProperty();
        public readonly DoubleProperty Time = new DoubleProperty();
        public readonly StringProperty TimerState = new StringProperty();

        protected GlobalEventsContextBase() {}

        protected override void Initialize(UserReadContext user) {
            CanGoBack.Set(true);
        }

        protected override void Subscribe(UserReadContext user) {
            Subscriber.Enable<long>(user.Alliance.Wall.MessageChanged, id => id == CurrentState.MessageId);
        }

        protected override void Refresh(UserReadContext user) {
            if (!user.Alliance.HasAlliance)
                return;

            AllianceWallMessage item = user.Alliance.Wall.GetMessage(CurrentState.MessageId);
            if (item == null)
                return;

            // Alliance leads may modify any message; deputies may modify only messages they
            // created.
            CanModify.Set(user.Alliance.IsAllianceLead || (item.CreatorId == user.Id && user.Alliance.CurrentMember.RankId == AllianceMemberRankId.Deputy));

            UpdateTime(item);

            // The buttons are enabled only when a neighbouring message of the same type exists.
            AllianceWallMessage nextItem = GetNext(user);
            IsNextButtonEnabled.Set(nextItem != null);
            AllianceWallMessage prevItem = GetPrevious(user);
            IsPrevButtonEnabled.Set(prevItem != null);
        }

        /// <summary>
        /// Navigation opens a new form of the same FormType for the neighbour's id, rather than
        /// changing CurrentState in place.
        /// </summary>
        public void OnNextClick() {
            using (UserReadContext user = AppModel.ReadUser()) {
                AllianceWallMessage message = GetNext(user);
                if (message != null)
                    AppViewModel.Forms.Open(FormType, new State { MessageId = message.Id });
            }
        }

        public void OnPrevClick() {
            using (UserReadContext user = AppModel.ReadUser()) {
                AllianceWallMessage message = GetPrevious(user);
                if (message != null)
                    AppViewModel.Forms.Open(FormType, new State { MessageId = message.Id });
            }
        }

        public void OnDeleteClick() {
            // Same check as the one that enables the button, repeated in case the handler is
            // called anyway.
            if (!(bool) CanModify)
                return;

            // Goes back only after the server confirms the removal.
            new AllianceWallRemoveCmd(CurrentState.MessageId)
                .IfOk(cmd => OnBackClick())
                .Execute();
        }

        /// <summary>
        /// Invoked when the displayed countdown runs out. Running UpdateTime again moves the timer
        /// from "time to start" to "time to delete".
        /// </summary>
        public void TimeOutCallback() {
            using (UserReadContext user = AppModel.ReadUser()) {
                AllianceWallMessage item = user.Alliance.Wall.GetMessage(CurrentState.MessageId);
                if (item == null)
                    return;

                UpdateTime(item);
            }
        }

        /// <summary>
        /// Takes the GlobalEvents group, sorts it ascending by EventTime (messages without a time
        /// sort first) and keeps this form's type. It returns the entry before the current one, or
        /// null if the current one is first or not in the list.
        /// </summary>
        private AllianceWallMessage GetPrevious(UserReadContext user) {
            List<AllianceWallMessage> allList = user.Alliance.Wall.GetMessages(WallMessageGroupId.GlobalEvents)
                .OrderBy(i => i.EventTime).Where(i => (i.TypeId == MessageTypeId)).ToList();
            AllianceWallMessage item = allList.FirstOrDefault(m => m.Id == CurrentState.MessageId);
            if (item == null) return null;
            int idx = allList.IndexOf(item);
            return idx == 0 ? null : allList[idx - 1];
        }

        /// <summary>
        /// Mirror of GetPrevious: returns the entry after the current one, or null if it is last or
        /// not found.
        /// </summary>
        private AllianceWallMessage GetNext(UserReadContext user) {
            List<AllianceWallMessage> allList = user.Alliance.Wall.GetMessages(WallMessageGroupId.GlobalEvents)
                .OrderBy(i => i.EventTime).Where(i => (i.TypeId == MessageTypeId)).ToList();
            AllianceWallMessage item = allList.FirstOrDefault(m => m.Id == CurrentState.MessageId);
            if (item == null) return null;
            int idx = allList.IndexOf(item);
            return idx == allList.Count - 1 ? null : allList[idx + 1];
        }

        /// <summary>
        /// Two phases. Before EventTime, Time counts down to the start. From EventTime until
        /// EventTime plus MessageLiveTime hours, it counts down to deletion. For example, with a
        /// live time of 24 and an event at 12:00 viewed at 13:00, Time is 23 h = 82800 s. After
        /// that window nothing is set.
        /// </summary>
        private void UpdateTime(AllianceWallMessage message) {
            if (message.EventTime == null || _isEventActive)
                return;

            int activeTime = StaticData.Current.AllianceData.AllianceWallSettings[WallMessageGroupId.GlobalEvents].MessageLiveTime;

            if (DateTime.Compare(AppModel.ServerTime.UtcNow, (DateTime) message.EventTime) < 0) {
                Time.Set(((DateTime) message.EventTime - AppModel.ServerTime.UtcNow).TotalSeconds);
                TimerState.Set(Localizer.Instance.Localize("popups-clanBoard_createEvent_timeToStart"));
            }
            else if ((DateTime.Compare(AppModel.ServerTime.UtcNow, ((DateTime) message.EventTime).AddHours(activeTime)) < 0)) {
                Time.Set((((DateTime)message.EventTime).AddHours(activeTime) - AppModel.ServerTime.UtcNow).TotalSeconds);
                TimerState.Set(Localizer.Instance.Localize("popups-clanBoard_createEvent_timeToDelete"));
                // Later calls return early, so Time keeps the value set here.
                _isEventActive = true;
            }
        }

        public class State {
            public long MessageId;
        }
    }

    /// <summary>
    /// Shared base for private request rows. Set copies the message's ids and position, then fills
    /// creator, timer and description data that subclasses build on.
    /// </summary>
    public abstract class PrivateAskItemBase : RefreshableContext {
        /// <summary>
        /// Coordinates found in the description. Used by OnMessageClick when the message has no map
        /// position.
        /// </summary>
        private List<MapPos> _coords;

        public long CreatorId;

        protected long RequestId;
        protected MapPos MapPosition;

        public readonly IntProperty RankId = new IntProperty();
        public readonly StringProperty CreatorName = new StringProperty();
        public readonly DoubleProperty Time = new DoubleProperty();
        public readonly BoolProperty IsMineRequest = new BoolProperty();
        public readonly BoolProperty AcceptButtonVisibility = new BoolProperty();
        public readonly BoolProperty IsInEditMode = new BoolProperty();

        protected string ProcessedDescriptionString { get; set; }

        /// <summary>
        /// The ids and position are always stored first. If the creator is no longer an alliance
        /// member, or has no user note, the method returns early: name, ownership, time and
        /// description are then left unchanged.
        /// </summary>
        protected virtual void Set(AllianceWallMessage value) {
            CreatorId = value.CreatorId;
            MapPosition = value.MapPos;
            RequestId = value.Id;

            AllianceMember actor;
            // The member is read inside a short read scope; only the returned object is kept after
            // the scope closes.
            using (UserReadContext user = AppModel.ReadUserOrUseCurrent()) {
                actor = user.Alliance.GetMember(value.CreatorId);
            }

            if (actor == null)
                return;

            RankId.Set((int)actor.RankId);
            UserNote note = AppModel.UserNotes[value.CreatorId];
            if (note == null)
                return;

            CreatorName.Set(note.UserName);
            IsMineRequest.Set(AppModel.UserId == value.CreatorId);

            // Time is only updated for a future EventTime; otherwise it keeps its previous value.
            if (value.EventTime != null && DateTime.Compare(AppModel.ServerTime.UtcNow, (DateTime) value.EventTime) < 0)
                Time.Set(((DateTime) value.EventTime - AppModel.ServerTime.UtcNow).TotalSeconds);

            if (value.Description != null) {
                // The builder's contents after the coordinate search become
                // ProcessedDescriptionString, which subclasses read after calling base.Set.
                StringBuilder str = new StringBuilder(value.Description);
                _coords = StringUtils.SearchForCoordsInMessageText(str);
                ProcessedDescriptionString = str.ToString();
            }
        }

        /// <summary>
        /// Edit mode applies only to the lead or to the user's own request. For example, editMode
        /// true on someone else's request without lead rights leaves IsInEditMode false, so the
        /// accept button stays visible.
        /// </summary>
        public void SetEditMode(bool editMode, bool amIClanLead) {
            IsInEditMode.Set(editMode && (amIClanLead || IsMineRequest.Value));
            AcceptButtonVisibility.Set(IsVisibleAcceptButton());
        }

        private bool IsVisibleAcceptButton() {
            return !IsInEditMode.Value && !IsMineRequest.Value;
        }

        public void OnDeleteButtonClick() {
            new AllianceWallRemoveCmd(RequestId).Execute();
        }

        public void OnMessageClick() {
            // With no map position and no coordinates in the text there is nothing to show.
            if (MapPosition == null && (_coords == null || _coords.Count == 0))
                return;

            AppViewModel.Alerts.Open(PopupType.CoordinatesListPopup, new CoordinatesListPopupContext.State {
                                MapPositions = (MapPosition != null) ? new List<MapPos>{MapPosition} : _coords
                            });
        }

        /// <summary>
        /// Removes the request when its countdown ends.
        /// </summary>
        public void OnTimeOut() {
            new AllianceWallRemoveCmd(RequestId).Execute();
        }
    }

    /// <summary>
    /// The explicit interface method routes external Set calls to the protected override chain.
    /// </summary>
    public class PrivateAskOtherItem : PrivateAskItemBase, ISettableContext<AllianceWallMessage> {
        public readonly IntProperty TypeIcon = new IntProperty();
        public readonly StringProperty RequestDescription = new StringProperty();

        void ISettableContext<AllianceWallMessage>.Set(AllianceWallMessage value) {
            Set(value);
        }

        protected override void Set(AllianceWallMessage value) {
            base.Set(value);

            RequestDescription.Set(ProcessedDescriptionString);

            TypeIcon.Set((int)value.Icon);
        }
    }

    public class PrivateAskReinforcementItem : PrivateAskItemBase, ISettableContext<AllianceWallMessage> {
        public readonly IntProperty TypeIcon = new IntProperty();
        public readonly StringProperty RequestDescription = new StringProperty();
        public readonly StringProperty TroopsSentCount = new StringProperty();

        void ISettableContext<AllianceWallMessage>.Set(AllianceWallMessage value) {
            Set(value);
        }

        /// <summary>
        /// Unlike the other request rows, this row refreshes itself when its message changes, for
        /// example when more reinforcements are sent.
        /// </summary>
        protected override void Subscribe(UserReadContext user) {
            Subscriber.Enable<long>(user.Alliance.Wall.MessageChanged, i => i == RequestId);
        }

        /// <summary>
        /// Rebuilds all fields from the current message; a missing message leaves them as they
        /// were.
        /// </summary>
        protected override void Refresh(UserReadContext user) {
            AllianceWallMessage message = user.Alliance.Wall.GetMessage(RequestId);
            if (message != null)
                Set(message);
        }

        protected override void Set(AllianceWallMessage value) {
            base.Set(value);

            // Automatic requests use a localized template filled with the map position; all other
            // types show the processed description.
            switch (value.TypeId) {
                case WallMessageTypeId.TroopsRequestLiberationAuto:
                    RequestDescription.Set(Localizer.Instance.Localize("forms_clanForm_automaticOccupationDescription", value.MapPos));
                    break;
                case WallMessageTypeId.TroopsRequestReinforcementAuto:
                    RequestDescription.Set(Localizer.Instance.Localize("forms_clanForm_automaticReinforcementDescription", value.MapPos));
                    break;
                default:
                    RequestDescription.Set(ProcessedDescriptionString);
                    break;
            }

            TypeIcon.Set((int) value.Icon);
            // Counts entries in SentReinf, or 0 when the message has no state or no list.
            TroopsSentCount.Set((value.State != null && value.State.SentReinf != null ? value.State.SentReinf.Count : 0));
        }

        public void OnSendClick() {
            AllianceWallMessage message;

            using (UserReadContext user = AppModel.ReadUser()) {
                message = user.Alliance.Wall.GetMessage(RequestId);
                if (message == null)
                    return;
            }

            // Only automatic liberation requests send a Liberation order; every other type,
            // automatic reinforcement included, sends Reinforcement.
            switch (message.TypeId) {
                case WallMessageTypeId.TroopsRequestLiberationAuto:
                    SendTroopsForm.ForwardSending(message.CreatorId, TroopsOrderId.Liberation, RequestId);
                    break;
                default:
                    SendTroopsForm.ForwardSending(message.CreatorId, TroopsOrderId.Reinforcement, RequestId);
                    break;
            }
        }
    }

    public class PrivateDraftAskItem : PrivateAskItemBase, ISettableContext<AllianceWallMessage> {
        /// <summary>
        /// Requested drawing type ids are offset from technology object type ids by this amount;
        /// for example, drawing type 105 maps to object type 5.
        /// </summary>
        private const int DrawingTypeIdOffset = 100;
        /// <summary>
        /// Building type that OnHelpClick requires the sector to contain before drawings can be
        /// sent.
        /// </summary>
        private const int TradeGateBuildingTypeId = 124;

        public readonly DrawingContext Drawing = new DrawingContext();

        public readonly StringProperty TexhnologyName = new StringProperty();
        public readonly StringProperty PartsCount = new StringProperty();

        void ISettableContext<AllianceWallMessage>.Set(AllianceWallMessage value) {
            Set(value);
        }

        protected override void Set(AllianceWallMessage value) {
            base.Set(value);

            if (value.RequestedDrawing == null)
                return;

            SceneObjectType objectType = StaticData.GetObjectType(value.RequestedDrawing.TypeId - DrawingTypeIdOffset);
            // RequestedDrawing.Part is zero-based, while the displayed part number is one-based:
            // part 0 is shown as 1.
            Drawing.Set(objectType, true, value.RequestedDrawing.Part + 1, 0, false, false, null);
            TexhnologyName.Set(objectType.Name);

            // The user's own request shows no count of parts held.
            if ((bool) IsMineRequest)
                return;

            using (UserReadContext user = AppModel.ReadUserOrUseCurrent()) {
                SceneObject sceneObjectByTemplate = user.Drawings.GetDrawingForTechnology(objectType.Id);
                // PartsCount is how many copies of the requested part the user holds for that
                // technology, or 0 without a matching drawing.
                PartsCount.Set(sceneObjectByTemplate != null ? sceneObjectByTemplate.DrawingInfo.DrawingParts[value.RequestedDrawing.Part] : 0);
            }
        }

        public void OnHelpClick() {
            using (UserReadContext user = AppModel.ReadUser()) {

                // Without the required building the user gets a notification that leads to the
                // building shop, and no form opens.
                if (!user.Sector.HasAnyBuilding(TradeGateBuildingTypeId)) {
                    AppModel.Notifications.Push("forms-formBlackMarket-specialOfferItemRendererView-tradeGateRequieredText",
                    NotificationGroupId.None,
                    NotificationTransitionType.BuildingShopFormCommandTab);
                    return;
                }

                AllianceWallMessage message = user.Alliance.Wall.GetMessage(RequestId);
                // The message must still exist and have both State and a requested drawing.
                if (message == null || message.State == null || message.RequestedDrawing == null)
                    return;

                // Uses the same offset and one-based part numbering as Set, so the form targets
                // the part shown in the row.
                AppViewModel.Forms.Open(FormType.SendDrawingsForm, new SendDrawingsFormContext.State {
                    RequiredTechId = message.RequestedDrawing.TypeId - DrawingTypeIdOffset,
                    PartNumber = message.RequestedDrawing.Part + 1,
                    TargetUserId = message.CreatorId,
                    RequestId = message.Id
                });
            }
        }
    }
}
