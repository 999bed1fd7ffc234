/*
 * Turns a diplomacy message into an adviser list item and routes a tap on it to the matching clan
 * or embassy form. Set lets the base fill the shared fields first. It then maps the message type
 * to a Type value, a positive flag, whether navigation is allowed and which clan tab to open. It
 * keeps the alliance id, the message type and any client action in private fields. ShowDetails
 * reads those fields back, together with the current user's alliance state and buildings. From
 * them it runs a server client action or opens the embassy form, a notification, the alliance
 * description form or the clan form.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.Embassy;
using UnityEngine;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems
{
    public class DiplomacyReportItemContext : BaseReportContext, IFakeableContext
    {
        /// <summary>
        /// These values are stored in ReportType as ints. ShowDetails relies on their order and
        /// treats 0 and 1, the two embassy values, as embassy reports.
        /// </summary>
        public enum Type
        {
            EmbassyPositive,
            EmbassyNegative,
            AlliancePositive,
            AllianceNegative,
            RankedHigher,
            RankedLower,
            AllianceReachedAchievement
        }

        public readonly BoolProperty IsPositive = new BoolProperty();
        public readonly BoolProperty CanNavigate = new BoolProperty();
        public readonly AvatarExtendedContext AvatarContext = new AvatarExtendedContext();
        public readonly ResourcesContext Resources = new ResourcesContext();

        /// <summary>
        /// Null when the message carries no alliance id. ShowDetails then skips every alliance
        /// membership check.
        /// </summary>
        private long? _allianceId;
        private ClientAction _clientAction;
        private MessageTypeId _messageType;
        /// <summary>
        /// The clan tab that ShowDetails opens. It stays MyClan unless Set picks another tab for
        /// invitations, negative alliance reports or rank changes.
        /// </summary>
        private ClanContext.Tab _allyTabToOpen = ClanContext.Tab.MyClan;

        public DiplomacyReportItemContext()
        {
        }

        public override void Set(Message message)
        {
            base.Set(message);
            if (message == null) return;

            _allianceId = message.Body.AllianceId;
            _messageType = message.Body.TypeId;

            switch (_messageType)
            {
                case MessageTypeId.ClanInvited:
                case MessageTypeId.ClanAccepted:
                    ReportType.Set((int) Type.EmbassyPositive);
                    IsPositive.Set(true);
                    CanNavigate.Set(true);
                    break;
                case MessageTypeId.ClanDeclined:
                case MessageTypeId.ClanCancelled:
                    ReportType.Set((int) Type.EmbassyNegative);
                    IsPositive.Set(false);
                    CanNavigate.Set(false);
                    break;
                case MessageTypeId.AllianceInvited:
                case MessageTypeId.AllianceRequestAccepted:
                case MessageTypeId.AllianceMemberAdded:
                    // Only an invitation opens Recommendations. Accepted requests and added
                    // members keep the current tab.
                    if (message.Body.TypeId == MessageTypeId.AllianceInvited)
                        _allyTabToOpen = ClanContext.Tab.Recommendations;
                    ReportType.Set((int) Type.AlliancePositive);
                    IsPositive.Set(true);
                    CanNavigate.Set(true);
                    break;
                case MessageTypeId.AllianceRequestDeclined:
                case MessageTypeId.AllianceRemoved:
                case MessageTypeId.AllianceMemberDeleted:
                    ReportType.Set((int) Type.AllianceNegative);
                    IsPositive.Set(false);
                    CanNavigate.Set(true);
                    _allyTabToOpen = ClanContext.Tab.Recommendations;
                    break;
                case MessageTypeId.AllianceRankChanged:
                case MessageTypeId.AllianceMemberRankChanged:
                    // Example: old rank 3 and new rank 2 give RankedHigher, while old 2 and new 3
                    // give RankedLower. A missing old rank counts as higher. A present old rank
                    // with a missing new rank counts as lower.
                    if (!message.Body.OldAllianceRankId.HasValue ||
                        (message.Body.AllianceRankId.HasValue &&
                         message.Body.OldAllianceRankId.Value > message.Body.AllianceRankId.Value))
                    {
                        ReportType.Set((int) Type.RankedHigher);
                        IsPositive.Set(true);
                    }
                    else
                    {
                        ReportType.Set((int)Type.RankedLower);
                        IsPositive.Set(false);
                    }
                    _allyTabToOpen = ClanContext.Tab.ClanMembers;
                    CanNavigate.Set(true);
                    break;
                case MessageTypeId.DiplomaticTextMessage:
                    _clientAction = message.Body.ClientAction;
                    // For text messages the icon type comes straight from the message, so
                    // ReportType can hold values outside Type. A missing icon falls back to 0.
                    ReportType.Set(message.Body.ClientIconTypeId ?? 0);
                    IsPositive.Set(message.Body.Successful ?? false);
                    CanNavigate.Set(message.Body.CanNavigate ?? false);
                    break;
            }

            // Only one avatar source is used, tried in order: user, then location, then raid
            // location. With none of them, AvatarContext keeps whatever it held before.
            AdvisersReportHelper.Notes notes = AdvisersReportHelper.GetNotes(message);
            if (notes.UserNote != null)
            {
                AvatarContext.Set(notes.UserNote);
            }
            else if (notes.LocationNote != null)
            {
                AvatarContext.Set(notes.LocationNote);
            }
            else if (notes.RaidLocation != null)
            {
                AvatarContext.Set(notes.RaidLocation);
            }
        }

        /// <summary>
        /// Fills the display properties without any message. It sets a random read flag, the
        /// current date and time in the current culture's short patterns, a fixed text, a random
        /// Type value and a fixed resource set.
        /// </summary>
        public void SetFake()
        {
            IsRead.Set(UnityEngine.Random.value > .5f);
            IsInEditMode.Set(false);
            DateTime.Set(
                System.DateTime.Now.ToString(Localizer.Instance.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + Localizer.Instance.CurrentCulture.DateTimeFormat.ShortTimePattern));
            Message.Set("Меня взяли в клан НОНО");
            // Range with int arguments excludes the upper bound, so the result is 0 to 6, one
            // value per Type member.
            ReportType.Set(UnityEngine.Random.Range(0, Enum.GetNames(typeof(Type)).Length));
            Resources.Set(new Model.Base.Gameplay.Common.Resources(0, 200, 300, 400, 0, 0, 0), string.Empty, null, null);
        }

        public override void ShowDetails()
        {
            // The base call marks the report as read before any check, so even a report that
            // cannot navigate becomes read.
            base.ShowDetails();

            if (!CanNavigate.Value) return;

            // A client action from the message replaces all of the local routing below.
            if (_clientAction != null)
            {
                // 1. Отправка сообщения на сервер
                NavigationHelper.PerformClientAction(_clientAction);
                // 2. Открытие формы по ответу сервера
                return;
            }

            bool userIsInTheAlliance = false;
            bool hasAlliance = false;
            bool hasActiveBasement = false;

            using (UserReadContext user = AppModel.ReadUser())
            {
                // Only the two embassy types get here. The loop stops at the first active building
                // of the consulate type, and either way the method returns.
                if (ReportType.Value <= (int)Type.EmbassyNegative)
                {
                    var sceneObjects = user.Sector.GetActiveBuildings();
                    foreach (SceneObject building in sceneObjects)
                    {
                        if (building.TypeId != BuildingTypeId.BuildingIdConsulate)
                            continue;
                        hasActiveBasement = true;
                        break;
                    }

                    if (hasActiveBasement)
                        AppViewModel.Forms.Open(FormType.EmbassyForm, new EmbassyContext.State
                        {
                            NeedToGoBack = true,
                            TabToOpen = EmbassyContext.Tab.AllianceInfo
                        });
                    else
                        AppModel.Notifications.Push("tools-navigationMessagePopUpManager-consulateReqTitle");
                    return;
                }
                else if (_allianceId.HasValue)
                {
                    // hasAlliance is set only in this branch; reports without an alliance id
                    // leave it false, so the MyClan case below opens Recommendations for them.
                    hasAlliance = user.Alliance.HasAlliance;

                    // True only when the user has an alliance and its id equals the report's
                    // alliance id.
                    userIsInTheAlliance = user.Alliance.HasAlliance && user.Alliance.Id == _allianceId.Value;

                    if (!userIsInTheAlliance)
                    {
                        // If the report's alliance is not in the notes cache, no visit command is
                        // sent and membership stays false.
                        AllianceNote cachedAllyNote = AppModel.AllianceNotes[_allianceId.Value];
                        if (cachedAllyNote != null)
                        {
                            // Intentionally asking to get only id
                            new AllianceVisitCmd(cachedAllyNote.Id).
                                IfOk(cmd =>
                                    {
                                        // A reply marking the alliance as deleted only pushes a
                                        // notification. It does not change the routing below.
                                        if (cmd.Dto.Deleted)
                                            AppModel.Notifications.Push("Alliance_NotFound", NotificationGroupId.Alliance);
                                    }).
                                Execute();

                            // A cached deletion time counts as being in the alliance. This skips
                            // the positive-report branch and the description form below.
                            if (cachedAllyNote.DeletionTime.HasValue)
                                userIsInTheAlliance = true;
                        }
                    }

                    // This handles positive reports for an alliance the user is not in. A user
                    // with an alliance is told about it, with the text chosen by lead status, and
                    // sent to their own clan.
                    if (!userIsInTheAlliance && IsPositive)
                    {
                        if (!hasAlliance)
                        {
                            if (_messageType == MessageTypeId.AllianceInvited)
                            {
                                // An invitation that is gone from the user's list triggers a
                                // notification. Routing then falls through to the tab choice
                                // below.
                                bool invitationStillExist = user.Alliance.UserAllainceInvitations.Any(
                                    invitation => invitation.AllianceId == _allianceId.Value);
                                if (!invitationStillExist)
                                    AppModel.Notifications.Push("forms-formClanInvitations-InvitationWasCanceled");
                            }
                        }
                        else
                        {
                            AppModel.Notifications.Push(user.Alliance.IsAllianceLead
                                                               ? "forms-formConsulate_allianceList_invitesToAllianceItemRenderer_accept_invitation03"
                                                               : "forms-formConsulate_allianceList_invitesToAllianceItemRenderer_accept_invitation02");

                            AppViewModel.Forms.Open(FormType.ClanForm,
                                                    new ClanContext.State
                                                        {TabToOpen = ClanContext.Tab.MyClan, NeedToGoBack = true});
                            return;
                        }
                    }
                }

                // Example: an accepted request for alliance 5, from a user already in alliance 5,
                // keeps MyClan and opens it. A user without an alliance is sent to Recommendations
                // instead.
                if (_allyTabToOpen == ClanContext.Tab.MyClan)
                {
                    AppViewModel.Forms.Open(FormType.ClanForm,
                                            new ClanContext.State
                                                {
                                                    TabToOpen = hasAlliance ? _allyTabToOpen : ClanContext.Tab.Recommendations,
                                                    NeedToGoBack = true
                                                });
                }
                else if (_allianceId.HasValue && !userIsInTheAlliance)
                {
                    // Reached when the tab is not MyClan, as for invitations, negative alliance
                    // reports and rank changes, and the report's alliance is not the user's own.
                    // It shows that alliance's description.
                    AppViewModel.Forms.Open(FormType.ClanDescriptionForm,
                                            new ClanDescriptionFormContext.State {AllianceId = _allianceId.Value});
                }
                else
                {
                    // Otherwise the chosen tab opens directly, for example ClanMembers for a rank
                    // change in the user's own alliance.
                    AppViewModel.Forms.Open(FormType.ClanForm,
                                            new ClanContext.State {TabToOpen = _allyTabToOpen, NeedToGoBack = true});
                }
            }
        }
    }
}
