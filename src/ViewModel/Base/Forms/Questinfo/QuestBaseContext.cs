/*
 * Base view model for quest info forms. A caller first picks one of the BaseSet overloads to store
 * the quest, a reference to its per-user state and, optionally, a scene object type. Subscribe,
 * Refresh and the click handlers then resolve the state through a UserReadContext. Refresh fills
 * the text, visibility, step and reward properties, writes static values on QuestsUtils and
 * computes the go-to button text. RefreshOnNormalized counts down a quest deadline and switches
 * itself off when it expires. Click handlers read the user in short using blocks and mostly
 * navigate after disposing them, mapping the quest's target type to a form or scene action.
 */
using System;
using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Bunker;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.Model.Base.Gameplay.Common;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Embassy;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Forms.TechInfo;
using UnityEngine;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Units;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public class QuestBaseContext : RefreshableContext
    {
        #region Private fields

        private Quest _quest;
        private UserRef<QuestState> _state;
        /// <summary>
        /// Set only by the sotId and SceneObject overloads of BaseSet; stays null otherwise, which
        /// Refresh and the QuestsUtils calls must tolerate.
        /// </summary>
        private SceneObjectType _sceneObjectType;
        private bool _questIsAhievement;
        /// <summary>
        /// Captured in Refresh; OnInitQuest compares it, so it only reflects the state as of the
        /// last refresh.
        /// </summary>
        private int _prototypeId;

        protected UserRef<SceneObject> RequiredObjRef;
        protected SceneObject RequiredObj;

        #endregion

        #region Public fields

        public readonly StringProperty Avatar = new StringProperty();
        public readonly StringProperty AnimationPrefabPath = new StringProperty();
        public readonly StringProperty DescriptionText = new StringProperty();
        public readonly StringProperty Steps = new StringProperty();
        public readonly StringProperty ProgressText = new StringProperty();
        public readonly StringProperty Time = new StringProperty();
        public readonly StringProperty GoToButtonText = new StringProperty();

        public readonly BoolProperty ShowTime = new BoolProperty();
        public readonly BoolProperty ShowDescriptionText = new BoolProperty();
        public readonly BoolProperty ShowSteps = new BoolProperty();
        public readonly BoolProperty ShowRewards = new BoolProperty();
        public readonly BoolProperty ShowReplayButton = new BoolProperty();
        public readonly BoolProperty ShowQuestActions = new BoolProperty();
        public readonly BoolProperty ShowProgress = new BoolProperty();
        public readonly BoolProperty Completed = new BoolProperty();

        public readonly IntProperty RewardButtonStateIndex = new IntProperty();
        public readonly IntProperty AvatarId = new IntProperty();
        public readonly IntProperty TypeId = new IntProperty();

        public readonly Property<SceneObjectType> ObjectType = new Property<SceneObjectType>();
        public readonly Collection<TrophyItemContext> QuestReward = new Collection<TrophyItemContext>();

        #endregion

        #region Public methods

        public QuestBaseContext()
        {
        }


        public Quest CurrentQuest
        {
            get
            {
                return _quest;
            }
        }


        public UserRef<QuestState> CurrentQuestState
        {
            get
            {
                return _state;
            } 
        }


        public bool QuestIsAchievement
        {
            get
            {
                return _questIsAhievement;
            }
        }


        /// <summary>
        /// Listens for changes of this quest's state. Normalized ticks are enabled only while a
        /// deadline lies in the future: with no deadline or one already passed, no countdown runs
        /// and RefreshOnNormalized is not called.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            var state = _state.Get(user);

            Subscriber.Enable(user.Quests.QuestStateChanged, state);

            if (state.TimeDeadline != null && state.TimeDeadline > user.Normalization.Time)
            {
                Subscriber.EnableOnNormalized(user);
            }
        }


        /// <summary>
        /// LeftTimeToDeadLine yields an optional span. A positive span is formatted into Time.
        /// Zero, negative or no value hides the time and disables the ticks, so the countdown stops
        /// after it reaches the deadline.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user)
        {
            var leftTimeToDeadline = user.Quests.LeftTimeToDeadLine(_state.Get(user));

            if (leftTimeToDeadline != null && leftTimeToDeadline.Value.TotalSeconds > 0)
            {
                Time.Set(DateFormatHelper.GetDateTimeString(
                    leftTimeToDeadline.Value,
                    DateFormatModes.Full,
                    false,
                    false,
                    false));
            }
            else
            {
                ShowTime.Set(false);
                Subscriber.DisableOnNormalized();
            }
        }


        /// <summary>
        /// Does not touch _sceneObjectType, so a type stored by an earlier call on the same
        /// instance is kept.
        /// </summary>
        public void BaseSet(UserRef<QuestState> state, Quest quest, bool isAchievement)
        {
            _state = state;
            _quest = quest;
            _questIsAhievement = isAchievement;
        }


        /// <summary>
        /// Resolves the type from static data by id and sets AvatarId and ObjectType from it. The
        /// achievement flag is left as it was.
        /// </summary>
        public void BaseSet(int sotId, UserRef<QuestState> state, Quest quest)
        {
            _state = state;
            _quest = quest;

            _sceneObjectType = StaticData.GetObjectType(sotId);
            SetTexture(_sceneObjectType);
        }


        /// <summary>
        /// The avatar comes from the object itself, for example a building frame for its level. The
        /// stored type is then resolved from static data by the object's TypeId.
        /// </summary>
        public void BaseSet(SceneObject obj, UserRef<QuestState> state, Quest quest)
        {
            _state = state;
            _quest = quest;

            SetTexture(obj);

            _sceneObjectType = StaticData.GetObjectType(obj.TypeId);
        }


        /// <summary>
        /// Assumes BaseSet has run: _state and _quest are read without a null check.
        /// </summary>
        protected override void Refresh(UserReadContext user)
        {
            QuestState state = _state.Get(user);

            _prototypeId = state.PrototypeId;

            ShowTime.Set(state.TimeDeadline.HasValue && state.TimeDeadline > user.Normalization.Time);

            // Intro text wins when present. For example, an empty IntroText and a Text of "Build"
            // give "Build", and ShowDescriptionText becomes true.
            DescriptionText.Set(string.IsNullOrEmpty(_quest.IntroText)
                ? _quest.Text
                : _quest.IntroText);
            ShowDescriptionText.Set(!string.IsNullOrEmpty(DescriptionText.Value));

            if (_sceneObjectType != null)
            {
                TypeId.Set(_sceneObjectType.Id);
            }

            SetQuestSteps(user);

            CheckBonusesSource(user);

            // Reset on every refresh; OnTransferClick sets it to the quest's prototype id just
            // before navigating. The recommended building type becomes -1 when no scene object
            // type is stored.
            QuestsUtils.LastInitedQuestPrototype = -1;
            QuestsUtils.RecommendedQuestBuildingTypeId = _sceneObjectType == null ? -1 : _sceneObjectType.Id;

            // Uses the same achievement flag, state reference and type that OnTransferClick passes
            // to GetQuestTarget.
            GoToButtonText.Set(QuestsUtils.SetGoToText(
                user,
                _questIsAhievement,
                CurrentQuestState,
                _sceneObjectType));
        }


        /// <summary>
        /// Virtual so subclasses can build steps differently. When the steps text is empty, only
        /// ShowSteps is turned off, and Steps keeps whatever value it had before.
        /// </summary>
        protected virtual void SetQuestSteps(UserReadContext user)
        {
            var questSteps = QuestsHelper.GetQuestSteps(CurrentQuest);

            var hasSteps = !string.IsNullOrEmpty(questSteps);
            
            ShowSteps.Set(hasSteps);

            if (hasSteps)
            {
                Steps.Set(questSteps); 
            }
        }


        /// <summary>
        /// A null state is a no-op, and states other than New, InProgress and Completed leave every
        /// flag unchanged. The Completed branch hides time, actions and steps but does not set
        /// Completed itself; subclasses do that.
        /// </summary>
        public virtual void CheckForComplition(UserReadContext user, QuestState questState)
        {
            if (questState == null)
            {
                return;
            }

            switch (questState.StateId)
            {
                case QuestStateId.New:
                case QuestStateId.InProgress:
                {
                    Completed.Set(false);
                    ShowQuestActions.Set(true);
                    break;
                }
                case QuestStateId.Completed:
                {
                    ShowTime.Set(false);
                    ShowQuestActions.Set(false);
                    ShowSteps.Set(false);
                    break;
                }
            }
        }


        /// <summary>
        /// Buildings get the frame for their current level and an animation path from the type id;
        /// for example TypeId 12 gives "Animation/Sector/b_12/". Technologies and troops set
        /// AvatarId and ObjectType. Other objects leave the avatar properties unchanged.
        /// </summary>
        private void SetTexture(SceneObject obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj.IsBuilding)
            {
                Avatar.Set(obj.Type.GraphicsInfo.GetLevelInfo(obj.Level).FrameName);
                AnimationPrefabPath.Set("Animation/Sector/b_" + obj.TypeId + "/");
            }
            else if (obj.IsTechnology || obj.IsTroops)
            {
                AvatarId.Set(obj.TypeId);
                ObjectType.Set(obj.Type);
            }
        }


        private void SetTexture(SceneObjectType sot)
        {
            AvatarId.Set(sot.Id);
            ObjectType.Set(sot);
        }


        /// <summary>
        /// When the first completion is tracked by stats, the avatar id is that stats type cast to
        /// int; otherwise it falls back to the quest prototype id.
        /// </summary>
        public void SetAchievementTexture(QuestState questState)
        {
            if (questState.Completions != null 
                && questState.Completions[0].ByStats != null)
            {
                var id = (int)questState.Completions[0].ByStats.StatsTypeId;
                AvatarId.Set(id);
            }
            else
            {
                AvatarId.Set(questState.PrototypeId);
            }
        }


        /// <summary>
        /// The user's state bonuses take priority over the quest's own bonuses. When both are null,
        /// ShowRewards keeps its previous value.
        /// </summary>
        private void CheckBonusesSource(UserReadContext user)
        {
            var qs = _state.Get(user);

            if (qs.Bonuses != null)
            {
                SetReward(qs.Bonuses);
            }
            else if (_quest.Bonuses != null)
            {
                SetReward(_quest.Bonuses);
            }
        }


        /// <summary>
        /// Visibility follows the QuestReward collection alone: zero items hide rewards, any item
        /// shows them.
        /// </summary>
        private void SetReward(QuestBonuses bonuses)
        {
            ShowRewards.Set(QuestReward.Count != 0);
        }


        /// <summary>
        /// The target is resolved inside a short read context, which is disposed before any form
        /// opens. LastInitedQuestPrototype is set for every target type, including the ones that do
        /// nothing.
        /// </summary>
        public void OnTransferClick()
        {
            QuestsUtils.QuestTargetType targetType;

            using (var user = AppModel.ReadUser())
            {
                targetType = QuestsUtils.GetQuestTarget(user, QuestIsAchievement, CurrentQuestState, _sceneObjectType);
            }

            QuestsUtils.LastInitedQuestPrototype = _quest.PrototypeId;

            switch (targetType)
            {
                case QuestsUtils.QuestTargetType.Building:
                    OpenRequiredBuilding();
                    break;
                case QuestsUtils.QuestTargetType.BlackMarket:
                    AppViewModel.Forms.Close();
                    break;
                case QuestsUtils.QuestTargetType.BlackmarketTroop:
                    break;
                case QuestsUtils.QuestTargetType.BunkerSendTroops:
                    break;
                case QuestsUtils.QuestTargetType.BunkerUpgrade:
                    AppViewModel.Forms.Open(FormType.BunkerForm, new BunkerContext.State
                    {
                        TabToOpen = BunkerContext.Tab.BuildingInfo
                    });
                    break;
                case QuestsUtils.QuestTargetType.Hospital:
                {
                    // The building id is copied out so navigation happens after the read context
                    // is disposed. With no hospital in the sector, the form stays open.
                    long? buildId = null;

                    using (var userCxt = AppModel.ReadUser())
                    {
                        var build = userCxt.Sector.GetBuildingByType(BuildingTypeId.BuildingIdHospital);

                        if (build != null)
                        {
                            buildId = build.Id;
                        }
                    }

                    if (buildId != null)
                    {
                        AppViewModel.Forms.Close();
                        AppViewModel.MainScene.Context.Sector.MoveToBuilding(buildId.Value);
                    }
                        
                    break;
                }
                case QuestsUtils.QuestTargetType.Help:
                    AppViewModel.Forms.Close();
                    break;
                case QuestsUtils.QuestTargetType.Mail:
                    AppViewModel.Forms.Close();
                    break;
                case QuestsUtils.QuestTargetType.Map:
                    AppViewModel.Forms.Close();
                    AppViewModel.MainScene.OpenMap(GlobalMapContext.GlobalMapStates.Normal);
                    break;
                case QuestsUtils.QuestTargetType.RadarMines:
                    AppViewModel.Forms.Open(FormType.RadarForm, new RadarContext.State
                    {
                        TabToOpen = RadarContext.Tab.RadarLocations
                    });
                    break;
                case QuestsUtils.QuestTargetType.RadarRaidLocations:
                    break;
                case QuestsUtils.QuestTargetType.Ratings:
                    AppViewModel.Forms.Close();
                    break;
                case QuestsUtils.QuestTargetType.SimpleTroop:
                    // The required count comes from the first completion's troop condition. The
                    // unit source is BlackMarket when the type's troop info has support
                    // parameters, and Default otherwise.
                    long troopCount;

                    using (var userContext = AppModel.ReadUser())
                    {
                        troopCount = _state
                            .Get(userContext)
                            .Completions[0]
                            .ByTroops
                            .CountRequired;
                    }

                    AppViewModel.Forms.OpenSync(
                        FormType.UnitInfoForm,
                        new UnitInfoContext.State(
                            _sceneObjectType,
                            _sceneObjectType.TroopsInfo.SupportParameters == null
                                ? (troopCount == 1 ? UnitWrapperReadOnly.UnitSource.Default : UnitWrapperReadOnly.UnitSource.Default)
                                : UnitWrapperReadOnly.UnitSource.BlackMarket,
                            null,
                            TroopsOwnerType.Own));
                    break;
                case QuestsUtils.QuestTargetType.Technology:
                    OpenRequiredTechnology();
                    break;
                case QuestsUtils.QuestTargetType.UnitShop:
                    break;
                case QuestsUtils.QuestTargetType.UnitShopInfantry:
                    AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State
                    {
                        TabToOpen = UnitShopContext.Tab.Infantry
                    });
                    break;
                case QuestsUtils.QuestTargetType.UnitShopArtillery:
                    AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State
                    {
                        TabToOpen = UnitShopContext.Tab.Artillery
                    });
                    break;
                case QuestsUtils.QuestTargetType.UnitShopArmored:
                    AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State
                    {
                        TabToOpen = UnitShopContext.Tab.Armoured
                    });
                    break;
                case QuestsUtils.QuestTargetType.UnitShopAeroSpace:
                    AppViewModel.Forms.Open(FormType.UnitShopForm,new UnitShopContext.State{TabToOpen = UnitShopContext.Tab.Aerospace});
                    break;
                case QuestsUtils.QuestTargetType.UserProfile:
                    AppViewModel.Forms.Close();
                    break;
                case QuestsUtils.QuestTargetType.Settings:
                    break;
                case QuestsUtils.QuestTargetType.Embassy:
                    AppViewModel.Forms.Close();
                    break;
                case QuestsUtils.QuestTargetType.SendResources:
                    AppViewModel.Forms.Close();
                    break;
                case QuestsUtils.QuestTargetType.ResourceClicker:
                    AppViewModel.Forms.Close();
                    break;
                case QuestsUtils.QuestTargetType.TutorialQuests:
                    break;
                case QuestsUtils.QuestTargetType.BuyDrawing:
                    break;
                case QuestsUtils.QuestTargetType.Profile:
                    break;
                case QuestsUtils.QuestTargetType.CreateAlliance:
                    break;
                case QuestsUtils.QuestTargetType.None:
                    AppViewModel.Forms.Close();
                    break;
            }
        }


        /// <summary>
        /// Does nothing when the state reference is null. When the helper finds no required object,
        /// the form is opened from the stored type instead. The form is opened while the read
        /// context is still open.
        /// </summary>
        private void OpenRequiredTechnology()
        {
            if (CurrentQuestState.IsNull)
            {
                return;
            }

            using (var userContext = AppModel.ReadUser())
            {
                var qs = CurrentQuestState.Get(userContext);
                var requiredSceneObject = RequiredSceneObjectHelper.GetTechnologyQuestSceneObject(userContext, qs);

                var state = requiredSceneObject == null
                    ? new TechInfoContext.State(userContext, _sceneObjectType)
                    : new TechInfoContext.State(requiredSceneObject);
                AppViewModel.Forms.Open(FormType.TechnologyInfoForm, state);
            }
        }


        /// <summary>
        /// Does nothing when the state reference is null. It closes the forms, then moves the main
        /// scene's sector to the required building by its id, which is read inside the context.
        /// </summary>
        private void OpenRequiredBuilding()
        {
            if (CurrentQuestState.IsNull)
            {
                return;
            }

            long sectorObjectId;
            using (var userContext = AppModel.ReadUser())
            {
                SceneObject sectorBuilding = RequiredSceneObjectHelper.GetConstructionQuestSceneObject(userContext,
                    CurrentQuestState.Get(userContext));
                sectorObjectId = sectorBuilding.Id;
            }
            AppViewModel.Forms.Close();
            AppViewModel.MainScene.Context.Sector.MoveToBuilding(sectorObjectId);
        }


        public void OnGetRewardClick()
        {
            ExecuteCollectRewardCmd();
        }


        /// <summary>
        /// ReadUserOrUseCurrent is used instead of ReadUser. IfOk registers the callback before
        /// Execute runs, so the previous form reopens synchronously only when closing the quest
        /// succeeds.
        /// </summary>
        public void ExecuteCollectRewardCmd()
        {
            using (var userContext = AppModel.ReadUserOrUseCurrent())
            {
                var state = CurrentQuestState.Get(userContext);

                new CloseQuestCmd(state, null).IfOk(cmd =>
                {
                    AppViewModel.Forms.OpenPreviousSync();
                }).Execute();
            }
        }


        public void OnReplayClick() { }

        /// <summary>
        /// Relies on _prototypeId from the last Refresh. For the tutorial-finishing quest it
        /// returns to the previous form; in every other case, including a null state, it closes the
        /// current form.
        /// </summary>
        public void OnInitQuest() 
        {
            if (!CurrentQuestState.IsNull && _prototypeId == FluentQuestId.FinishAllTutorial)
            {
                AppViewModel.Forms.OpenPrevious();
            }
            else
            {
                AppViewModel.Forms.Close();
            }
        }

        #endregion
    }
}
