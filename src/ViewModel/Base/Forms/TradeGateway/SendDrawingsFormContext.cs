/*
 * Drives a form that sends one part of a collected drawing to another user by caravan.
 * UpdateTechnologies fills the technology dropdown, and _techTypes maps each dropdown index to a
 * technology id. Picking a technology rebuilds the list of drawing parts through UpdateDrawings.
 * Clicking a part reruns UpdateAvailability and UpdateDelivery, which keep the caravan count, the
 * daily limit, the send flag and the delivery time current. SendDrawing resolves the recipient,
 * turns the selected part into a DrawingPart and issues a unit-send command. When the command
 * succeeds, the form returns to the previous one.
 */
namespace Assets.ViewModel.Base.Forms.TradeGateway
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Assets.Dependencies.Utility;
    using Assets.Model.Base;
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Gameplay.Common.SceneObjects;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.Model.Base.Gameplay.Technologies;
    using Assets.Model.Base.Gameplay.Units;
    using Assets.Model.Base.Gameplay.Units.Payloads;
    using Assets.Model.Base.Network.GameServer;

    using Assets.ViewModel.Base.Common;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.ViewModel.Base.Controls.DropDown;
    using Assets.ViewModel.Base.Forms.TechInfo;
    using Assets.Model.Base.Common.Misc;

    using UnitsUnitSendCmd = Assets.Model.Base.Gameplay.Units.UnitSendCmd;

    public class SendDrawingsFormContext : FormContext<SendDrawingsFormContext.State>
    {
        public readonly DropDownMenuContext TechnologySelector = new DropDownMenuContext();
            
        public readonly Collection<DrawingContext> Drawings = new Collection<DrawingContext>();

        private readonly Dictionary<int, int> _techTypes = new Dictionary<int, int>(); 

        public readonly IntProperty CaravansRequired = new IntProperty();

        public readonly StringProperty CaravansAvailable = new StringProperty();

        public readonly StringProperty DeliveryTime = new StringProperty();

        public readonly BoolProperty SendingIsAvailable = new BoolProperty();

        public readonly BoolProperty NotEnoughCaravans = new BoolProperty();

        public readonly BoolProperty DayLimitReached = new BoolProperty();

        protected override void Initialize(UserReadContext user)
        {
            // Going back is offered only when the form was opened to answer a request, which is
            // when RequestId is set.
            CanGoBack.Set(CurrentState.RequestId.HasValue);
            UpdateTechnologies();
            // The handler is attached after the dropdown is filled, so the initial Set inside
            // UpdateTechnologies runs before the handler is in place.
            TechnologySelector.OnItemSelected += OnTechnologySelected;
        }
        
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Drawings.OnAdded);
            Subscriber.Enable(user.Drawings.OnRemoved);
            Subscriber.Enable(user.Units.OnUnitAdded);
            Subscriber.Enable(user.Units.OnUnitRemoved);
            Subscriber.Enable(user.Trading.OnOffersChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Availability and delivery are recomputed before the null check, so they stay current
            // even when there is no state to preselect from.
            UpdateAvailability();
            UpdateDelivery();

            if (CurrentState == null)
            {
                return;
            }

            // When no entry matches RequiredTechId, FirstOrDefault returns a default pair whose
            // Key is 0, so the "any" entry is selected.
            var techToSelect = _techTypes.FirstOrDefault(i => i.Value == CurrentState.RequiredTechId);
            TechnologySelector.OnSelectItem(techToSelect.Key);

            // PartNumber is 1-based while DrawingPart.Part is 0-based, so PartNumber 3 becomes
            // Part 2.
            var drawingPart = new DrawingPart { TypeId = CurrentState.RequiredTechId + 100, Part = CurrentState.PartNumber - 1 };
            // A part is preselected only if the user owns it; otherwise the technology selection
            // alone is kept.
            if (!user.Drawings.HasDrawingPart(drawingPart))
            {
                return;
            }

            var drawingToSelect = Drawings.FirstOrDefault(drawing => drawing.PartNumber == CurrentState.PartNumber);
            if (drawingToSelect != null)
            {
                drawingToSelect.OnClick();
            }
        }

        /// <summary>
        /// Each dropdown index is kept equal to its key in _techTypes, so TechnologySelector.Index
        /// can be looked up directly in OnTechnologySelected.
        /// </summary>
        private void UpdateTechnologies()
        {
            const bool FalsePredicate = true;

            using (var user = AppModel.ReadUser())
            {
                int idx = 0;
                var techList = new List<string> { Localizer.Instance.Localize("forms-formTradeGate_drawsOffersGroup_technology_any") };

                _techTypes.Clear();
                // Index 0 is the localized "any" entry and maps to technology id 0.
                _techTypes.Add(idx++, 0);

                foreach (var drawing in user.Drawings.Drawings)
                {
                    // This skips drawings with no collected parts and drawings whose
                    // IsBlockedForTrade equals the constant above. For example, two tradeable
                    // drawings produce keys 0, 1 and 2.
                    if (drawing.DrawingInfo.PartsCollected == 0 || drawing.Type.DrawingInfo.IsBlockedForTrade == FalsePredicate)
                    {
                        continue;
                    }

                    var sceneObject = StaticData.GetTechnologyForDrawing(drawing.Type.Id);
                    techList.Add(sceneObject.Name);
                    _techTypes.Add(idx++, sceneObject.Id);
                }
                // Index 0 is selected initially, which is the "any" entry.
                TechnologySelector.Set((SmartIEnumerable<DropDownItemContext.DropdownItemState>)techList.Select(sellTech => new DropDownItemContext.DropdownItemState { SpriteName = string.Empty, Text = sellTech }).ToList(), 0, false);
            }

            UpdateAvailability();
            UpdateDelivery();
        }

        /// <summary>
        /// The form builds one DrawingContext per part of the drawing and numbers them from 1. A
        /// part is flagged as owned when its count in DrawingParts is above zero. If no drawing
        /// exists for the technology, the list is left empty and no caravan is required.
        /// </summary>
        private void UpdateDrawings(SceneObject drawingObject, SceneObjectType technologytype)
        {
            Drawings.Clear();

            if (drawingObject != null && drawingObject.DrawingInfo != null)
            {
                // A drawing part always travels in exactly one caravan.
                CaravansRequired.Set(1);

                for (var i = 0; i < drawingObject.Type.DrawingInfo.PartsCount; i++)
                {
                    var drawing = new DrawingContext().Set(technologytype, (drawingObject.DrawingInfo.DrawingParts[i] > 0), i + 1, drawingObject.DrawingInfo.DrawingParts[i], false, true, OnDrawingClicked);
                    Drawings.Add(drawing);
                }
            }
            else
            {
                CaravansRequired.Set(0);
            }
            
            UpdateAvailability();
            UpdateDelivery();
        }

        /// <summary>
        /// Sending needs three things: a selected part, at least one free caravan, and today's
        /// drawing-caravan count still below the daily limit.
        /// </summary>
        private void UpdateAvailability()
        {
            const bool TruePredicate = true;
            var isPartSelected = TruePredicate;
            
            var selectedDrawing = Drawings.FirstOrDefault(d => d.IsSelected);
            if (Drawings.Count == 0 || selectedDrawing == null)
            {
                isPartSelected = false;
            }

            using (var user = AppModel.ReadUser())
            {
                CaravansAvailable.Set("[82BDF9]" + user.Units.GetFreeCaravansCount(user) + "[-] " + Localizer.Instance.Localize("forms-formChangeDraws_selectDrawControl_free"));
                // NotEnoughCaravans follows the current free caravan count each time this runs.
                NotEnoughCaravans.Set(user.Units.GetFreeCaravansCount(user) == 0);

                // Once DrawingCaravansSentToday reaches the limit, sending is blocked even when
                // caravans are free.
                DayLimitReached.Set(user.RawGameData.WorldData.DrawingCaravansSentToday >=
                                    StaticData.Current.KnownUsersData.DrawingCaravansTotalDailyLimit);
            }

            SendingIsAvailable.Set(isPartSelected && !NotEnoughCaravans && !DayLimitReached);
        }

        private void UpdateDelivery()
        {
            if (CurrentState == null)
            {
                return;
            }

            // The target's note is requested, and its MapPos becomes the destination when
            // SetDeliveryTime computes the travel time.
            AppModel.UserNotes.Request(CurrentState.TargetUserId, SetDeliveryTime);
        }

        private void SetDeliveryTime(Model.Base.Gameplay.Users.Notes.UserNote note)
        {
            using (var user = AppModel.ReadUser())
            {
                var payload = new TradingPayload { CaravanSpeed = user.Units.CaravanSpeed, NumberOfCaravans = CaravansRequired };
                // The travel time runs from the user's own map position to the target's note
                // position, using the current caravan speed and CaravansRequired.
                var timeSpan = user.Units.GetTimeSpan(new Unit { TargetUserId = CurrentState.TargetUserId, TradingPayload = payload }, user.MapPos, note.MapPos, false, true);
                DeliveryTime.Set(timeSpan.GetDateTimeString(Assets.Model.Base.Common.Misc.DateFormatModes.Full, false, false));
            }
        }

        public void SendDrawing()
        {
            var residentContext = AppModel.ResidentUserContext;
            // The state's TargetUserId is used when answering a request or when there is no
            // resident context. Otherwise the drawing goes to the resident context's user.
            var userTargetId = (CurrentState.RequestId != null || residentContext == null || !residentContext.IsResident) ? CurrentState.TargetUserId : residentContext.Id;

            SendDrawingTo(userTargetId, GetSelectedDrawingPart());
        }

        private void OnTechnologySelected()
        {
            var id = TechnologySelector.Index;
            // This guards against an index outside the range of entries that were filled into
            // _techTypes.
            if (id >= _techTypes.Count || id < 0)
            {
                return;
            }

            using (var user = AppModel.ReadUser())
            {
                var technologyObjectTypeId = _techTypes[id];
                // The looked-up type is used as the DrawingContext type for every part, and the
                // drawing object supplies the part counts.
                var technologyTypeId = StaticData.GetObjectType(technologyObjectTypeId);
                var drawingObject = user.Drawings.GetDrawingForTechnology(technologyObjectTypeId);
                UpdateDrawings(drawingObject, technologyTypeId);
            }
        }

        private void OnDrawingClicked()
        {
            UpdateAvailability();
            UpdateDelivery();
        }

        /// <summary>
        /// This returns null when no part is selected, when the user id is not positive, or when
        /// the user has no drawing for the selected technology. In each of these cases
        /// SendDrawingTo does nothing.
        /// </summary>
        private DrawingPart GetSelectedDrawingPart()
        {
            var selectedDrawing = Drawings.FirstOrDefault(d => d.IsSelected);
            var ResidentId = (long)0;
            SceneObject residentDrawing = null;

            if (Drawings.Count == 0 || selectedDrawing == null)
            {
                return null;
            }

            using (var user = AppModel.ReadUser())
            {
                ResidentId = user.Id;
                residentDrawing = user.Drawings.GetDrawingForTechnology(selectedDrawing.Type.Value.Id);
            }
            
            if (ResidentId <= 0)
            {
                return null;
            }

            if (residentDrawing == null)
            {
                return null;
            }

            return new DrawingPart
                       {
                           TypeId = residentDrawing.TypeId, 
                           Part = selectedDrawing.PartNumber.Value - 1
                       };
        }

        private void SendDrawingTo(long targetUserId, DrawingPart drawingPart)
        {
            if (drawingPart == null)
            {
                return;
            }

            const MapObjectTypeId TargetType = MapObjectTypeId.UserOrLocation;

            // The command carries only the drawing part in its payload, along with the state's
            // RequestId, which may be null.
            var sendReq = new UnitsUnitSendCmd(AppModel.UserId, targetUserId, new TradingPayload { DrawingPart = drawingPart }, null, CurrentState.RequestId, TargetType);
            sendReq.IfOk(cmd =>
                {
                    AppModel.Notifications.Push("forms-formChangeDrawings_send_success", Model.Base.Gameplay.Users.Data.NotificationGroupId.Reinforcement);
                    AppViewModel.Forms.OpenPrevious();
                }).Execute();
        }

        /// <summary>
        /// This is the form's input. RequestId marks a reply to a request, while RequiredTechId and
        /// PartNumber preselect the technology and the 1-based part in Refresh.
        /// </summary>
        public class State
        {
            public long? RequestId;

            public long TargetUserId;

            public int RequiredTechId;

            public int PartNumber;
        }
    }
}
