/*
 * Turns a scientific adviser message into bindable report state and handles the tap on that
 * report. Set lets the base class fill the common fields first. It then decides IsSimple and
 * CanNavigate, and fills ReportType together with either a technology id and icon or a raid
 * location avatar, depending on the message type. ShowDetails reads those values later: a stored
 * client action takes precedence, and otherwise ReportType chooses between opening the technology
 * info form and moving the map to the raid location. SetFake fills random values without any
 * message.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.TechInfo;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems
{
    public class ScientificReportItemContext : BaseReportContext, IFakeableContext
    {
        /// <summary>
        /// Id of the raid location from a RaidLocationAdded message. ShowDetails looks the location
        /// up again by this id, so a location that has been closed or removed since then is caught
        /// at tap time.
        /// </summary>
        private long _locationId;
        /// <summary>
        /// Assigned only for ScientificTextMessage. When present, ShowDetails runs it instead of
        /// the ReportType-based navigation.
        /// </summary>
        private ClientAction _clientAction;

        /// <summary>
        /// Values are stored in ReportType as ints and also serve as icon ids.
        /// ScientificTextMessage casts ClientIconTypeId straight to this enum, so an id of 2 means
        /// RaidLocationAdded.
        /// </summary>
        public enum Type
        {
            TechnologyResearched,
            DrawingPartResearched,
            RaidLocationAdded,
            DrawingPartArrived,
        }

        /// <summary>
        /// True for every message type except RaidLocationAdded. ShowDetails skips the map jump
        /// when it is true.
        /// </summary>
        public readonly BoolProperty IsSimple = new BoolProperty();
        public readonly IntProperty TechId = new IntProperty();
        public readonly LocationAvatarContext AvatarContext = new LocationAvatarContext();
        public readonly BoolProperty CanNavigate = new BoolProperty();
        public readonly StringProperty IconUrl = new StringProperty();

        public ScientificReportItemContext()
        {
        }

        public override void Set(Message message)
        {
            base.Set(message);
            // With no message only base.Set runs, and the properties of this class keep their
            // earlier values.
            if (message == null)
            {
                return;
            }
            IsSimple.Set(message.Body.TypeId != MessageTypeId.RaidLocationAdded);
            //Если пришел чертеж не от нас, то мы можем осуществить переход на технологию.
            using (var currentUser = AppModel.ReadUserOrUseCurrent())
            {
                // Navigation is blocked only when all four conditions hold: the message is
                // DrawingPartArrived, it has a sender, the sender is the current user, and the
                // message does not allow navigation. For example, a drawing part sent by the
                // current player with CanNavigate null gives false.
                CanNavigate.Set(message.Body.TypeId != MessageTypeId.DrawingPartArrived
                                || message.Body.UserIdFrom != currentUser.Id
                                || !message.Body.UserIdFrom.HasValue
                                || message.Body.CanNavigate.GetValueOrDefault());
            }
            switch (message.Body.TypeId)
            {
                case MessageTypeId.TechnologyResearched:
                    ReportType.Set((int)Type.TechnologyResearched);
                    if (message.Body.TechnologyId != null)
                    {
                        TechId.Set(message.Body.TechnologyId.Value);
                        SceneObjectType technology = StaticData.GetObjectType(TechId.Value);
                        // The icon is the level 1 frame of the technology's graphics. A message
                        // without TechnologyId leaves TechId and IconUrl as they were.
                        IconUrl.Set(technology.GraphicsInfo.LevelDictionary[1].FrameName);
                    }
                    break;
                case MessageTypeId.DrawingPartResearched:
                    ReportType.Set((int)Type.DrawingPartResearched);
                    // A drawing part resolves to the technology it belongs to, so TechId holds a
                    // technology id and ShowDetails can open the same info form as for a
                    // researched technology.
                    SceneObjectType drawingPart = StaticData.GetTechnologyForDrawing(message.Body.DrawingPart.TypeId);
                    TechId.Set(drawingPart.Id);
                    IconUrl.Set(drawingPart.GraphicsInfo.LevelDictionary[1].FrameName);
                    break;
                case MessageTypeId.RaidLocationAdded:
                    ReportType.Set((int)Type.RaidLocationAdded);
                    if (message.Body.RaidLocationId != null)
                    {
                        _locationId = message.Body.RaidLocationId.Value;
                        RaidLocation raidLocation;
                        using (var user = AppModel.ReadUserOrUseCurrent())
                        {
                            // The location is taken from the current user's raid list. If it is
                            // not found, null is passed to AvatarContext.
                            raidLocation = user.Raids.Locations.FirstOrDefault(location => location.Id == _locationId);
                        }
                        AvatarContext.Set(raidLocation);
                    }
                    break;
                case MessageTypeId.DrawingPartArrived:
                    ReportType.Set((int)Type.DrawingPartArrived);
                    SceneObjectType drawingPartArrived = StaticData.GetTechnologyForDrawing(message.Body.DrawingPart.TypeId);
                    TechId.Set(drawingPartArrived.Id);
                    IconUrl.Set(drawingPartArrived.GraphicsInfo.LevelDictionary[1].FrameName);
                    break;
                case MessageTypeId.ScientificTextMessage:
                    _clientAction = message.Body.ClientAction;
                    // Text messages carry their icon as ClientIconTypeId, which is cast straight
                    // to Type. A missing value falls back to TechnologyResearched, the value 0.
                    ReportType.Set((int) (message.Body.ClientIconTypeId == null ? Type.TechnologyResearched : (Type) message.Body.ClientIconTypeId));
                    break;
            }
        }

        public override void ShowDetails()
        {
            base.ShowDetails();
            // CanNavigate, decided in Set, gates every action below, including the client action.
            if (!CanNavigate)
            {
                return;
            }
            if (_clientAction != null)
            {
                NavigationHelper.PerformClientAction(_clientAction);
                return;
            }
            switch (ReportType.Value)
            {
                case (int)Type.TechnologyResearched:
                case (int)Type.DrawingPartResearched:
                case (int)Type.DrawingPartArrived:
                    // Before the technology form opens, the OpenAdviser client completion is
                    // reported to quests under a read-only user context.
                    using (UserReadContext model = AppModel.ReadUser())
                    {
                        Model.Base.Gameplay.Quests.Completions.QuestCompletionByClient.TryComplete(
                            model, Model.Base.Gameplay.Quests.Completions.QuestCompletionByClientCode.OpenAdviser, 4);
                    }

                    AppViewModel.Forms.Open(FormType.TechnologyInfoForm, new TechInfoContext.State(TechId.Value));
                    break;
                case (int)Type.RaidLocationAdded:
                    // Only a real RaidLocationAdded message has IsSimple false. A text message
                    // that merely uses this icon id stops here.
                    if (IsSimple)
                    {
                        return;
                    }
                    RaidLocation raidLocation;
                    // The location is looked up again instead of cached, so the check below sees
                    // it as it is at tap time.
                    using (var model = AppModel.ReadUserOrUseCurrent())
                    {
                        raidLocation = model.Raids.Locations.FirstOrDefault(location => location.Id == _locationId);
                    }
                    if (raidLocation == null || raidLocation.Closed)
                    {
                        AppModel.Notifications.Push("forms-formAdvisers_notification_NoLocation");
                    }
                    else
                    {
                        // The map opens at the location, and the forms are closed so the map is
                        // visible.
                        AppViewModel.SceneManager.OpenMap(raidLocation.MapPos, GlobalMapContext.GlobalMapStates.Normal, true);
                        AppViewModel.Forms.Close();
                    }

                    break;
            }
        }

        public void SetFake()
        {
            // Preview data for showing the item without a message; every value here is random or
            // fixed text.
            IsSimple.Set(UnityEngine.Random.value > 0.5f);
            IsRead.Set(UnityEngine.Random.value > 0.5f);
            IsInEditMode.Set(false);
            DateTime.Set(System.DateTime.Now.ToString(Localizer.Instance.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + Localizer.Instance.CurrentCulture.DateTimeFormat.ShortTimePattern));
            Message.Set("Получен чертеж Кавалерия НОНО");
            // Random.Range with int bounds excludes the upper bound, so this picks 0 to 3, one of
            // the four Type values.
            ReportType.Set(UnityEngine.Random.Range(0, Enum.GetNames(typeof(Type)).Length));
        }
    }
}
