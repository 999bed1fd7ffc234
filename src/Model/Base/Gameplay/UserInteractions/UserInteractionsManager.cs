/*
 * Runs checks before a troop or missile action on a map target and reports the outcome through
 * callbacks. Check builds a CheckObject, which queues check sessions and runs them one after
 * another. Each session walks a chain of state objects, and each state either fails, adds a
 * warning, or hands over to the next state. A failure goes straight to onFail. Warnings are
 * collected without duplicates; once the last session ends OK they go to onWarning with the
 * CheckObject, so the caller can resume through IgnoreWarningsAndContinue, and with no warnings
 * onOk is called. GetAggressiveActionsCount formats the remaining robbery or missile-strike
 * allowance for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;

namespace Assets.Model.Base.Gameplay.UserInteractions
{
    public class UserInteractionsManager
    {
        /// <summary>
        /// The acting user. The nested CheckObject reads it through its User property, so every
        /// check looks at this user's units, items, alliance, clan and sector.
        /// </summary>
        private readonly UserWrapper _user;

        public UserInteractionsManager(UserWrapper user)
        {
            _user = user;
        }

        /// <summary>
        /// Returns the remaining robbery or missile-strike count as text. When that count is zero
        /// and a next-available date is set, it may instead return a short-format span until that
        /// date. Any other action type gives an empty string. Example: RobberyCounter 3 gives "3".
        /// </summary>
        public string GetAggressiveActionsCount(ActionType type)
        {
            int actionsCounter;
            DateTime? nextAvailableActionDate;
            switch (type)
            {
                case ActionType.Robbery:
                    actionsCounter = _user.Units.RobberyCounter;
                    nextAvailableActionDate = _user.Units.NextAvailableRobberyDate;
                    break;
                case ActionType.MissileStrike:
                    actionsCounter = _user.Units.MissileStrikesCounter;
                    nextAvailableActionDate = _user.Units.NextAvailableMissileStrikeDate;
                    break;
                default:
                    return string.Empty;
            }

            // A zero counter with no date set falls through and shows "0".
            if (actionsCounter == 0 && nextAvailableActionDate != null)
            {
                // The remaining span is the next date minus _user.Normalization.Time. It is
                // rebuilt from its total milliseconds before the sign test and formatting.
                var residualDate = nextAvailableActionDate.Value - _user.Normalization.Time;
                var timeSpan = TimeSpan.FromMilliseconds(residualDate.TotalMilliseconds);
                // This reads the Seconds component of the span, not its total. When the test
                // fails, the plain counter is returned instead.
                if (timeSpan.Seconds >= 0)
                    return DateFormatHelper.GetDateTimeString(timeSpan, DateFormatModes.Short);
            }

            return actionsCounter.ToString();
        }

        /// <summary>
        /// Entry point that runs every check for acting on targetId, a map object of type
        /// mapObjectType, with the given action. Passing actionTroops skips the warning states that
        /// run only without troops, and it enables the ally missile-strike test on
        /// IsAllShadowTroops.
        /// </summary>
        public void Check(
            MapObjectTypeId mapObjectType,
            long targetId,
            ActionType actionType,
            Action onOk,
            Action<CheckObject, UserInteractionsWarningResult> onWarning,
            Action<UserInteractionsFailResult> onFail,
            Troops.Troops actionTroops = null)
        {
            // All three callbacks are required. If any is missing, no check runs and onFail, when
            // present, receives null, so fail handlers must accept a null result.
            if (onOk == null || onWarning == null || onFail == null)
            {
                if (onFail != null)
                    onFail(null);
                return;
            }
            // A new CheckObject per call keeps each run's warnings and session queue separate from
            // other runs.
            new CheckObject(this, mapObjectType, targetId, actionType, onOk, onWarning, onFail, actionTroops).Execute();
        }

        /// <summary>
        /// Maps a troops order to the action type checked here. Liberation and Reinforcement both
        /// map to Reinforcement, and any unlisted order gives null.
        /// </summary>
        public static ActionType? ToActionType(TroopsOrderId orderId)
        {
            switch (orderId)
            {
                case TroopsOrderId.Robbery:
                    return ActionType.Robbery;
                case TroopsOrderId.Occupation:
                    return ActionType.Invade;
                case TroopsOrderId.Intelligence:
                    return ActionType.Intelligence;
                case TroopsOrderId.Liberation://FALL THROUGH!
                case TroopsOrderId.Reinforcement:
                    return ActionType.Reinforcement;
                case TroopsOrderId.MissileStrike1:
                    return ActionType.MissileStrike;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Holds one check run: the target, the action, the callbacks and the warnings gathered so
        /// far. It is handed to the warning callback so that IgnoreWarningsAndContinue can resume
        /// the same run.
        /// </summary>
        public class CheckObject
        {
            private readonly UserInteractionsManager _manager;
            private readonly MapObjectTypeId _mapObjectType;
            private readonly long _targetId;
            private readonly ActionType _actionType;
            private readonly Action _onOk;
            private readonly Action<CheckObject, UserInteractionsWarningResult> _onWarning;
            private readonly Action<UserInteractionsFailResult> _onFail;
            private readonly Troops.Troops _actionTroops;
            /// <summary>
            /// Warnings from all sessions of this run, each type kept once.
            /// IgnoreWarningsAndContinue clears the list.
            /// </summary>
            private readonly List<UserInteractionsWarningResult.WarningType> _warnings;

            /// <summary>
            /// Created by Execute. Sessions are taken in order, and the next one starts only when
            /// the current one ends OK.
            /// </summary>
            private Queue<CheckSession> _checkSessions;
            private CheckSession _currentSession;

            public CheckObject(
                UserInteractionsManager manager,
                MapObjectTypeId mapObjectType,
                long targetId,
                ActionType actionType,
                Action onOk,
                Action<CheckObject, UserInteractionsWarningResult> onWarning,
                Action<UserInteractionsFailResult> onFail,
                Troops.Troops actionTroops = null)
            {
                _manager = manager;
                _mapObjectType = mapObjectType;
                _targetId = targetId;
                _actionType = actionType;
                _onOk = onOk;
                _onWarning = onWarning;
                _onFail = onFail;
                _actionTroops = actionTroops;
                _warnings = new List<UserInteractionsWarningResult.WarningType>();
            }

            /// <summary>
            /// Shortcut to the manager's user, reached by the states through _checkObject.
            /// </summary>
            private UserWrapper User { get { return _manager._user; } }

            /// <summary>
            /// Queues a single session for the target and action. The constructor's isOccupier is
            /// not passed, so it stays false.
            /// </summary>
            private void FillCheckSession()
            {
                _checkSessions = new Queue<CheckSession>();
                _checkSessions.Enqueue(new CheckSession(this, _targetId, _actionType));
            }

            /// <summary>
            /// Must run before IgnoreWarningsAndContinue, because it creates the queue that OnOk
            /// reads. The first session runs synchronously, so callbacks may already have fired by
            /// the time this returns.
            /// </summary>
            public void Execute()
            {
                FillCheckSession();
                _currentSession = _checkSessions.Dequeue();
                _currentSession.Start();
            }

            /// <summary>
            /// Called from the caller's warning handler to accept the warnings. Clearing them first
            /// lets OnOk move on to the next queued session or, with none left, to _onOk.
            /// </summary>
            public void IgnoreWarningsAndContinue()
            {
                _warnings.Clear();
                OnOk();
            }

            /// <summary>
            /// Called when a session ends OK. Remaining sessions run before any warnings are
            /// reported, so warnings from every session arrive together, and _onOk fires only when
            /// no warnings are left.
            /// </summary>
            private void OnOk()
            {
                if (_checkSessions.Count > 0)
                {
                    _currentSession = _checkSessions.Dequeue();
                    _currentSession.Start();
                    return;
                }

                if (_warnings.Count > 0)
                {
                    _onWarning(this, new UserInteractionsWarningResult(_warnings));
                    return;
                }

                _onOk();
            }

            /// <summary>
            /// Adding a warning never stops the session. Duplicates are dropped, so each warning
            /// type appears once in the result.
            /// </summary>
            private void OnWarning(UserInteractionsWarningResult.WarningType warning)
            {
                if (!_warnings.Contains(warning))
                    _warnings.Add(warning);
            }

            /// <summary>
            /// A failure ends the run: the queue is not advanced and no later session starts.
            /// </summary>
            private void OnFail(UserInteractionsFailResult failResult)
            {
                _onFail(failResult);
            }

            /// <summary>
            /// Runs one chain of check states for a target. Each state's Check does one of three
            /// things: it reports a failure and stops, it ends the session with OnOk, or it passes
            /// control on with ContinueWithState. Warnings are added along the way without stopping
            /// the chain. The calls nest on the stack, so the whole chain runs inside Start.
            /// </summary>
            private class CheckSession
            {
                private readonly CheckObject _checkObject;
                private readonly long _targetId;
                private readonly ActionType _actionType;
                /// <summary>
                /// Set only through the constructor. It picks the occupier variants of the ally
                /// failure keys and skips the IsBraredex test in UserSectorCheckState.
                /// </summary>
                private readonly bool _isOccupier;
                private IState _currentState;
                /// <summary>
                /// Set in UserOwnerCheckState. It stays false on the alliance-owner path and when
                /// the target has no owner.
                /// </summary>
                private bool _isMyAlly;
                /// <summary>
                /// Owner user id found by OwnerCheckState. It is -1 until then and stays -1 on the
                /// alliance-owner path, which can also lead to ProtectiveShieldCheckState.
                /// </summary>
                private long _targetUserId = -1;
                /// <summary>
                /// Owning alliance id, set only on the alliance-owner path.
                /// </summary>
                private long _allianceOwnerId = -1;

                public CheckSession(CheckObject checkObject, long targetId, ActionType actionType, bool isOccupier = false)
                {
                    _targetId = targetId;
                    _actionType = actionType;
                    _isOccupier = isOccupier;

                    _checkObject = checkObject;
                }

                /// <summary>
                /// Every session begins with the initiator's own checks. The order of the states
                /// after that is fixed by each state's Check and Continue.
                /// </summary>
                public void Start()
                {
                    _currentState = new UserInitiatorCheckState();
                    _currentState.Check(this);
                }

                /// <summary>
                /// Replaces the current state and runs it at once. The new state's Check decides
                /// how the session goes on or ends.
                /// </summary>
                private void ContinueWithState(IState state)
                {
                    _currentState = state;
                    _currentState.Check(this);
                }

                /// <summary>
                /// States call these forwarders. OnOk hands control back to the CheckObject, which
                /// may start the next session or report the results.
                /// </summary>
                private void OnOk()
                {
                    _checkObject.OnOk();
                }

                private void OnWarning(UserInteractionsWarningResult.WarningType warning)
                {
                    _checkObject.OnWarning(warning);
                }

                private void OnFail(UserInteractionsFailResult failResult)
                {
                    _checkObject.OnFail(failResult);
                }

                #region Implementation of states

                private interface IState
                {
                    void Check(CheckSession context);
                    void Continue(CheckSession context);
                }

                /// <summary>
                /// Default behaviour: Check ends the session OK, and Continue fails with a null
                /// result. States that lead to another state override Continue to name it and call
                /// Continue from Check.
                /// </summary>
                private abstract class StateBase : IState
                {
                    protected StateBase()
                    {
                    }

                    public virtual void Check(CheckSession context)
                    {
                        context.OnOk();
                    }

                    public virtual void Continue(CheckSession context)
                    {
                        context.OnFail(null);
                    }
                }

                /// <summary>
                /// First state. For a missile strike the user needs a Missile item and a non-zero
                /// missile-strike counter. Every other action passes straight on to
                /// OwnerCheckState.
                /// </summary>
                private class UserInitiatorCheckState : StateBase
                {
                    public UserInitiatorCheckState()
                    {
                    }

                    public override void Check(CheckSession context)
                    {
                        if (context._actionType == ActionType.MissileStrike)
                        {
                            if (!context._checkObject.User.Items.HasItem(ItemKindId.Missile))
                            {
                                // Without missiles, the failure asks for the buy-missiles popup
                                // rather than a plain notification.
                                context.OnFail(new UserInteractionsFailResult(UserInteractionsFailResult.VisualizationType.BuyMissilesPopup));
                                return;
                            }
                            if (context._checkObject.User.Units.MissileStrikesCounter == 0)
                            {
                                context.OnFail(new UserInteractionsFailResult("forms-FormChooseTroops-limit_of_missileStrikes_reached", UserInteractionsFailResult.VisualizationType.Notification));
                                return;
                            }
                        }
                        Continue(context);
                    }

                    public override void Continue(CheckSession context)
                    {
                        context.ContinueWithState(new OwnerCheckState());
                    }
                }

                private class OwnerCheckState : StateBase
                {
                    public OwnerCheckState()
                    {
                    }

                    /// <summary>
                    /// Finds who owns the target. A user owner leads to the user checks, and
                    /// otherwise an alliance owner leads to the alliance checks. A target with
                    /// neither ends the session OK through the base Check.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        // User ownership is asked first, so a target that reports both kinds of
                        // owner is treated as user-owned.
                        long? userOwnerId = LocationsHelper.GetUserOwnerId(context._checkObject._mapObjectType, context._targetId);
                        if (userOwnerId != null)
                        {
                            context._targetUserId = userOwnerId.Value;
                            context.ContinueWithState(new UserOwnerCheckState());
                            return;
                        }

                        long? allianceOwnerId = LocationsHelper.GetAllianceOwnerId(context._checkObject._mapObjectType, context._targetId);
                        if (allianceOwnerId != null)
                        {
                            context._allianceOwnerId = allianceOwnerId.Value;
                            context.ContinueWithState(new AllianceOwnerCheckState());
                            return;
                        }

                        base.Check(context);
                    }
                }

                private class UserOwnerCheckState : StateBase
                {
                    public UserOwnerCheckState()
                    {
                    }

                    /// <summary>
                    /// The owner counts as an ally when they are a member of the user's alliance or
                    /// of the user's clan; either one is enough. The session then moves on to the
                    /// location split.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        context._isMyAlly = (context._checkObject.User.Alliance.HasAlliance && context._checkObject.User.Alliance.Membership.GetMember(context._targetUserId) != null) || (context._checkObject.User.Clan != null && context._checkObject.User.Clan.Members.Any(member => member.UserId == context._targetUserId));
                        context.ContinueWithState(new UserDetectLocationCheckState());
                    }
                }

                private class UserDetectLocationCheckState : StateBase
                {
                    public UserDetectLocationCheckState()
                    {
                    }

                    /// <summary>
                    /// Splits on the sign of the target id. Zero or positive ids go to the sector
                    /// checks, and negative ids go to the mine checks, which read location
                    /// -targetId. Example: targetId -42 is checked as location 42.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        if (context._targetId >= 0)
                        {
                            context.ContinueWithState(new UserSectorCheckState());
                        }
                        else
                        {
                            context.ContinueWithState(new UserMineCheckState());
                        }
                    }
                }

                private class AllianceOwnerCheckState : StateBase
                {
                    public AllianceOwnerCheckState()
                    {
                    }

                    /// <summary>
                    /// Checks a target owned by an alliance. The order is: own-alliance refusals,
                    /// then alliance membership, rank, emitter ownership for wonders, and finally
                    /// the shield step for negative actions on occupied wonders and emitters.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        // When the owner is the user's own alliance, robbery, intelligence and
                        // invasion are refused. Reinforcement and missile strikes fall through to
                        // the checks below.
                        if (context._checkObject.User.Alliance.HasAlliance && context._checkObject.User.Alliance.Id == context._allianceOwnerId)
                        {
                            switch (context._actionType)
                            {
                                case ActionType.Robbery:
                                    context.OnFail(new UserInteractionsFailResult("user_robberyWarning_ally", UserInteractionsFailResult.VisualizationType.Notification));
                                    return;
                                case ActionType.Intelligence:
                                    context.OnFail(new UserInteractionsFailResult("user_intelligenceWarning_ally", UserInteractionsFailResult.VisualizationType.Notification));
                                    return;
                                case ActionType.Invade:
                                    context.OnFail(new UserInteractionsFailResult("user_occupationWarning_ally", UserInteractionsFailResult.VisualizationType.Notification));
                                    return;
                            }
                        }

                        // The later steps need an alliance, so a user without one fails here, with
                        // a transition to the clan recommendations tab.
                        if (!context._checkObject.User.Alliance.HasAlliance)
                        {
                            context.OnFail(new UserInteractionsFailResult(new NotificationArgs("Location_UserIsNotInAlliance", NotificationGroupId.None, NotificationTransitionType.ClanFormRecommendationsTab)));
                            return;
                        }

                        // isWonder drives two rules below. It lifts the rank check, and for any
                        // action but reinforcement it requires the user's alliance to hold at
                        // least one occupied tower.
                        bool isWonder = context._checkObject._mapObjectType == MapObjectTypeId.Wonder;

                        // проверка рангов
                        if (context._actionType == ActionType.Intelligence || context._actionType == ActionType.Invade)
                        {
                            // Rank ids are compared as enum values. Any rank id at or above
                            // Recruit is refused for intelligence and invasion, except on a
                            // wonder.
                            if ((context._checkObject.User.Alliance.UserRankId >= AllianceMemberRankId.Recruit) && !isWonder)
                            {
                                context.OnFail(new UserInteractionsFailResult(new NotificationArgs("Alliance_LowMemberRank", NotificationGroupId.None, NotificationTransitionType.ClanFormRecommendationsTab)));
                                return;
                            }
                        }

                        // проверка эмиттеров
                        if (isWonder && context._checkObject.User.Alliance.Towers.OccupiedTowerIds.AotCount() < 1 && context._actionType != ActionType.Reinforcement)
                        {
                            context.OnFail(new UserInteractionsFailResult(new NotificationArgs("popups-wonder_allianceMustHaveEmitter", NotificationGroupId.None, NotificationTransitionType.ClanFormRecommendationsTab)));
                            return;
                        }

                        // Robbery and reinforcement are not negative here, so on this path they
                        // end OK without the shield step.
                        bool isNegativeAction = context._actionType == ActionType.Invade
                            || context._actionType == ActionType.Intelligence
                            || context._actionType == ActionType.MissileStrike;

                        bool isEmitter = context._checkObject._mapObjectType == MapObjectTypeId.Emitter;

                        if (isNegativeAction)
                        {
                            // Only wonders and emitters get the shield step on this path, and only
                            // when an alliance occupies them.
                            if (isWonder || isEmitter)
                            {
                                // защитный щит эмиттера/чужого чуда
                                if (AppModel.LocationNotes[context._targetId].OccupantAllianceId != null)
                                {
                                    // ProtectiveShieldCheckState is entered here with
                                    // _targetUserId still at -1.
                                    context.ContinueWithState(new ProtectiveShieldCheckState());
                                    return;
                                }
                            }
                        }

                        // Every other case ends the session OK.
                        base.Check(context);
                    }
                }

                private class UserSectorCheckState : StateBase
                {
                    public UserSectorCheckState()
                    {
                    }

                    /// <summary>
                    /// Checks a sector owned by a user. The order is: unknown or own target,
                    /// IsBraredex alliance, ally rules, then the warning chain when no troops are
                    /// given.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        UserNote user = AppModel.UserNotes[context._targetUserId];
                        // An owner missing from UserNotes ends the session OK at once, skipping
                        // every later check and warning.
                        if (user == null)
                        {
                            context.OnOk();
                            return;
                        }

                        // Acting on the user's own sector also ends OK without further checks.
                        if (context._targetUserId == AppModel.UserId)
                        {
                            context.OnOk();
                            return;
                        }

                        // Targets whose alliance has IsBraredex set refuse every listed action.
                        // This check is skipped when the session is for an occupier.
                        if (user.AllianceId != null && !context._isOccupier)
                        {
                            // A null alliance note skips this test.
                            AllianceNote targetAlliance = AppModel.AllianceNotes[user.AllianceId.Value];
                            if (targetAlliance != null && targetAlliance.IsBraredex)
                            {
                                switch (context._actionType)
                                {
                                    case ActionType.Robbery:
                                        context.OnFail(new UserInteractionsFailResult("user_robberyWarning_admin", UserInteractionsFailResult.VisualizationType.Notification));
                                        return;
                                    case ActionType.Intelligence:
                                        context.OnFail(new UserInteractionsFailResult("user_intelligenceWarning_admin", UserInteractionsFailResult.VisualizationType.Notification));
                                        return;
                                    case ActionType.Invade:
                                        context.OnFail(new UserInteractionsFailResult("user_occupationWarning_admin", UserInteractionsFailResult.VisualizationType.Notification));
                                        return;
                                    case ActionType.Reinforcement:
                                        context.OnFail(new UserInteractionsFailResult("user_reinforcementWarning_admin", UserInteractionsFailResult.VisualizationType.Notification));
                                        return;
                                    case ActionType.MissileStrike:
                                        context.OnFail(new UserInteractionsFailResult("user_missileStrikeWarning_admin", UserInteractionsFailResult.VisualizationType.Notification));
                                        return;
                                }
                            }
                        }

                        // Allies refuse robbery, intelligence and invasion, with occupier variants
                        // of the robbery and intelligence keys. Reinforcement and missile strikes
                        // pass this switch.
                        if (context._isMyAlly)
                        {
                            switch (context._actionType)
                            {
                                case ActionType.Robbery:
                                    context.OnFail(new UserInteractionsFailResult(
                                        context._isOccupier ? "user_robberyWarning_allyOccupier" : "user_robberyWarning_ally",
                                        UserInteractionsFailResult.VisualizationType.Notification));
                                    return;
                                case ActionType.Intelligence:
                                    context.OnFail(new UserInteractionsFailResult(
                                        context._isOccupier ? "user_intelligenceWarning_allyOccupier" : "user_intelligenceWarning_ally",
                                        UserInteractionsFailResult.VisualizationType.Notification));
                                    return;
                                case ActionType.Invade:
                                    context.OnFail(new UserInteractionsFailResult("user_occupationWarning_ally", UserInteractionsFailResult.VisualizationType.Notification));
                                    return;
                            }

                            // A missile strike on an ally is refused only when troops were given
                            // and not all of them are shadow troops. With no troops, it goes on to
                            // the warning chain.
                            if (context._checkObject._actionTroops != null && context._actionType == ActionType.MissileStrike
                                && !context._checkObject._actionTroops.IsAllShadowTroops)
                            {
                                context.OnFail(new UserInteractionsFailResult(
                                    context._isOccupier ? "user_missileStrikeWarning_allyMemberOccupier" : "user_missileStrikeWarning_allyMember",
                                    UserInteractionsFailResult.VisualizationType.Notification));
                                return;
                            }
                        }

                        // The warning states run only when no troops were chosen. Robbery gets the
                        // two robbery-limit warnings before the novice and shield steps, while
                        // missile strike, invasion and intelligence start at the novice step.
                        // Reinforcement, or any action with troops, ends OK through the base
                        // Check.
                        if (context._checkObject._actionTroops == null)
                        {
                            if (context._actionType == ActionType.Robbery)
                            {
                                context.ContinueWithState(new UserSectorRobberyTimesLimitCheckState());
                                return;
                            }

                            if (context._actionType == ActionType.MissileStrike
                                ||  context._actionType == ActionType.Invade 
                                ||  context._actionType == ActionType.Intelligence)
                            {
                                context.ContinueWithState(new UserNoviceCheckState());
                                return;
                            }
                        }

                        base.Check(context);
                    }
                }

                private class UserSectorRobberyTimesLimitCheckState : StateBase
                {
                    public UserSectorRobberyTimesLimitCheckState()
                    {
                    }

                    /// <summary>
                    /// Warns, without failing, when the robbery counter is zero. Control then
                    /// always moves on to the resource-limit check.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        if (context._checkObject.User.Units.RobberyCounter == 0)
                            context.OnWarning(UserInteractionsWarningResult.WarningType.RobberiesLimit);

                        Continue(context);
                    }

                    public override void Continue(CheckSession context)
                    {
                        context.ContinueWithState(new UserSectorRobberyResourcesLimitCheckState());
                    }
                }

                private class UserSectorRobberyResourcesLimitCheckState : StateBase
                {
                    public UserSectorRobberyResourcesLimitCheckState()
                    {
                    }

                    /// <summary>
                    /// Warns when CanRobResources refuses the target user's id. A target missing
                    /// from UserNotes adds no warning. The novice check follows.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        UserNote user = AppModel.UserNotes[context._targetUserId];
                        if (user != null && !context._checkObject.User.Units.CanRobResources(user.Id))
                            context.OnWarning(UserInteractionsWarningResult.WarningType.RobberiesResourcesLimit);

                        Continue(context);
                    }

                    public override void Continue(CheckSession context)
                    {
                        context.ContinueWithState(new UserNoviceCheckState());
                    }
                }

                private class UserNoviceCheckState : StateBase
                {
                    public UserNoviceCheckState()
                    {
                    }

                    /// <summary>
                    /// Warns when all of these hold: the acting user is under novice protection,
                    /// the target is not, the target is not an enemy in KnownUsers, and no troops
                    /// were chosen. If either user note is missing, no warning is added. The shield
                    /// check follows.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        UserNote user = AppModel.UserNotes[AppModel.UserId];
                        UserNote target = AppModel.UserNotes[context._targetUserId];
                        if (user != null && target != null && AppModel.UserNotes.IsUserUnderNoviceProtection(user) && !AppModel.UserNotes.IsUserUnderNoviceProtection(target) && !context._checkObject.User.KnownUsers.IsEnemy(context._targetUserId) && context._checkObject._actionTroops == null)
                            context.OnWarning(UserInteractionsWarningResult.WarningType.UsingNoviceShield);

                        Continue(context);
                    }

                    public override void Continue(CheckSession context)
                    {
                        context.ContinueWithState(new ProtectiveShieldCheckState());
                    }
                }

                private class ProtectiveShieldCheckState : StateBase
                {
                    public ProtectiveShieldCheckState()
                    {
                    }

                    /// <summary>
                    /// Last state of every chain that reaches it. It adds shield warnings only when
                    /// no troops were chosen, then ends the session OK through Continue.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        if (context._checkObject._actionTroops == null)
                        {
                            // use shield warning
                            if (context._checkObject.User.Items.HasEffect(ItemEffectTypeId.SectorShield))
                            {
                                // Warns that the user's own SectorShield effect is active.
                                context.OnWarning(UserInteractionsWarningResult.WarningType.UsingPeaceShield);
                            }
                            // target user protection check
                            UserNote userToCheck = AppModel.UserNotes[context._targetUserId];
                            // The target counts as a sector only when the target id equals the
                            // owner's user id. Only then can the target's active sector shield add
                            // a warning.
                            bool isTargetSector = context._targetId == context._targetUserId;
                            if (userToCheck != null && isTargetSector && userToCheck.IsSectorShieldActive)
                                context.OnWarning(UserInteractionsWarningResult.WarningType.TargetUsingPeaceShield);
                        }

                        Continue(context);
                    }

                    public override void Continue(CheckSession context)
                    {
                        //Всегда последнее состояние проверки
                        context.OnOk();
                    }
                }

                private class UserMineCheckState : StateBase
                {
                    public UserMineCheckState()
                    {
                    }

                    /// <summary>
                    /// Checks a mine location reached with a negative target id. The order is: ally
                    /// missile strike with non-shadow troops, then HasActiveBuilding(137, 1) for
                    /// every action but a missile strike, then CheckMineAction, then the shield
                    /// step for negative actions on a location with an occupant user.
                    /// </summary>
                    public override void Check(CheckSession context)
                    {
                        // An ally's mine refuses a missile strike only when troops were given and
                        // not all of them are shadow troops.
                        if (context._checkObject._actionTroops != null 
                            && context._actionType == ActionType.MissileStrike 
                            && context._isMyAlly && !context._checkObject._actionTroops.IsAllShadowTroops)
                        {
                            context.OnFail(new UserInteractionsFailResult("user_missileStrikeWarning_allyMember", UserInteractionsFailResult.VisualizationType.Notification));
                            return;
                        }

                        // Every action except a missile strike needs HasActiveBuilding(137, 1) in
                        // the user's sector. Otherwise the failure points to the building shop
                        // command tab.
                        if (context._actionType != ActionType.MissileStrike && !context._checkObject.User.Sector.HasActiveBuilding(137, 1))
                        {
                            context.OnFail(new UserInteractionsFailResult(new NotificationArgs("forms-formRadar_itemRenderer_radarItemRendererView_intelligence_description",
                                NotificationGroupId.Building, NotificationTransitionType.BuildingShopFormCommandTab)));
                            return;
                        }

                        // CheckMineAction reports its own failures, so a false result only needs
                        // to stop the state here.
                        if (!CheckMineAction(context))
                            return;

                        bool isNegativeAction = context._actionType == ActionType.Invade
                                                || context._actionType == ActionType.Intelligence
                                                || context._actionType == ActionType.MissileStrike;
                        if (isNegativeAction)
                        {
                            // The mine's location id is the negated target id, as in
                            // CheckMineAction.
                            long locationId = -context._targetId;
                            if (AppModel.LocationNotes[locationId].OccupantUserId != null)
                            {
                                context.ContinueWithState(new ProtectiveShieldCheckState());
                                return;
                            }
                        }

                        // Robbery, reinforcement and negative actions on a location with no
                        // occupant user end OK without the shield step.
                        base.Check(context);
                    }

                    /// <summary>
                    /// Returns true to let the mine state go on, or false to stop it. Locations
                    /// that are missing or are not mines pass at once.
                    /// </summary>
                    private static bool CheckMineAction(CheckSession context)
                    {
                        long locationId = -context._targetId;
                        var location = AppModel.LocationNotes[locationId];
                        if (location == null || !location.IsMine)
                            return true;
                        // Mines the user's units already occupy, without duplicates. The list is
                        // reused below and extended with the mines units are heading to.
                        List<long> userMineIds = context._checkObject.User.Units.FindOccupatedMineIds().Distinct().ToList();

                        // locationId is user own mine
                        bool isUserOwnMine = userMineIds.Contains(location.Id);
                        // On the user's own mine, invasion, intelligence and missile strikes are
                        // refused. Reinforcement and every other action, robbery included through
                        // default, pass.
                        if (isUserOwnMine)
                        {
                            switch (context._actionType)
                            {
                                case ActionType.Reinforcement:
                                    return true;
                                case ActionType.Invade:
                                    context.OnFail(new UserInteractionsFailResult("location_occupation_Warning_own", UserInteractionsFailResult.VisualizationType.Notification));
                                    return false;
                                case ActionType.Intelligence:
                                    context.OnFail(new UserInteractionsFailResult("location_intelligence_Warning_own", UserInteractionsFailResult.VisualizationType.Notification));
                                    return false;
                                case ActionType.MissileStrike:
                                    context.OnFail(new UserInteractionsFailResult("location_missileStrike_Warning_own", UserInteractionsFailResult.VisualizationType.Notification));
                                    return false;
                                default:
                                    return true;
                            }
                        }

                        // is my ally
                        if (context._isMyAlly)
                        {
                            // Allied mines refuse invasion and intelligence. Other actions go on
                            // to the checks below.
                            switch (context._actionType)
                            {
                                case ActionType.Invade:
                                    context.OnFail(new UserInteractionsFailResult("location_occupationWarning_ally", UserInteractionsFailResult.VisualizationType.Notification));
                                    return false;
                                case ActionType.Intelligence:
                                    context.OnFail(new UserInteractionsFailResult("location_intelligenceWarning_ally", UserInteractionsFailResult.VisualizationType.Notification));
                                    return false;
                            }
                        }

                        // location ownership
                        bool isOccupied = location.OccupantUserId.GetValueOrDefault(0) > 0;
                        // A null or non-positive OccupantUserId counts as unoccupied. Reinforcing
                        // an occupied mine fails unless its owner counts as an ally.
                        if (!context._isMyAlly && context._actionType == ActionType.Reinforcement && isOccupied)
                        {
                            context.OnFail(new UserInteractionsFailResult("location_reinforcementWarning_enemy", UserInteractionsFailResult.VisualizationType.Notification));
                            return false;
                        }

                        // user level in range
                        int userLvl = context._checkObject.User.Experience.Level;
                        // Each level bound applies only when it is set and above zero. Example:
                        // AttackersMinimalLevel 10 with user level 8 fails as too low, and
                        // AttackersMaximalLevel 0 sets no upper bound.
                        LocationNoteMineData mineData = location.MineInfo;
                        if (mineData.AttackersMinimalLevel != null && mineData.AttackersMinimalLevel > 0)
                        {
                            if (userLvl < mineData.AttackersMinimalLevel)
                            {
                                context.OnFail(new UserInteractionsFailResult("globalMap-mines_notifications_lowUserLevel", UserInteractionsFailResult.VisualizationType.Notification));
                                return false;
                            }
                        }
                        if (mineData.AttackersMaximalLevel != null && mineData.AttackersMaximalLevel > 0)
                        {
                            if (userLvl > mineData.AttackersMaximalLevel)
                            {
                                context.OnFail(new UserInteractionsFailResult("globalMap-mines_notifications_excessiveUserLevel", UserInteractionsFailResult.VisualizationType.Notification));
                                return false;
                            }
                        }

                        // logistics center constraints
                        SceneObject logistics = context._checkObject.User.Sector.GetBuildingByType(137);

                        // With the type-137 building built, reinforcement skips the mine-count
                        // limit.
                        if (logistics != null && logistics.IsBuilt && context._actionType == ActionType.Reinforcement)
                            return true;

                        // mines count
                        if (context._actionType != ActionType.MissileStrike)
                        {
                            // Counts distinct mines already occupied plus those units are moving
                            // to, so pending moves count against the limit. Missile strikes skip
                            // this count entirely.
                            userMineIds.AddRange(context._checkObject.User.Units.FindMineIdsIfUnitsAreGoingToIt());
                            int occupiedMineCount = userMineIds.Distinct().AotCount();
                            if (logistics != null && logistics.IsBuilt)
                            {
                                // The test is equality with the current level's
                                // OccupiedLocationsLimit. With the type-137 building missing or
                                // not built, no count limit is checked.
                                if (occupiedMineCount == logistics.GetBuildingLevelInfo().OccupiedLocationsLimit)
                                {
                                    // At the highest level nothing can raise the limit, so the
                                    // failure says the maximum is reached.
                                    if (logistics.IsMaxLevel)
                                    {
                                        context.OnFail(new UserInteractionsFailResult("forms-formGlobalMap-mapLayer-mineMapLayer-minesMax", UserInteractionsFailResult.VisualizationType.Notification));
                                        return false;
                                    }
                                    // Scans from the current level up to MaxLevel for the first
                                    // level whose limit is greater than the count, and names that
                                    // level in the failure. Example: count 3, level 2 limit 3,
                                    // level 3 limit 3, level 4 limit 5. Levels 2 and 3 are skipped
                                    // and the message names level 4.
                                    for (int lvl = logistics.Level; lvl <= logistics.MaxLevel; lvl++)
                                    {
                                        BuildingLevelInfo buildingLevel = logistics.Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(lvl);
                                        if (buildingLevel.OccupiedLocationsLimit != null && buildingLevel.OccupiedLocationsLimit > occupiedMineCount)
                                        {
                                            context.OnFail(new UserInteractionsFailResult(new NotificationArgs(
                                                Localizer.Instance.Localize("forms-formGlobalMap-mapLayer-mineMapLayer-upGradeRequired", lvl),
                                                NotificationGroupId.None,
                                                NotificationTransitionType.Undefined,
                                                true)));
                                            return false;
                                        }
                                    }
                                    // When no level raises the limit, the method stops the session
                                    // without calling OnFail, so no callback fires for this run.
                                    return false;
                                }
                            }
                        }

                        // Every mine rule passed.
                        return true;
                    }

                    private static bool CheckMineAllyActions(CheckSession context)
                    {
                        return true;
                    }
                }

                #endregion
            }
        }
    }
}
