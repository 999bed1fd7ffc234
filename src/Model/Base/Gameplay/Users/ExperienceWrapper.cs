/*
 * Tracks a user's experience points, level and tutorial progress on top of the read-only base.
 * Adding or removing points rechecks level thresholds from static data. Any level change then
 * grants or takes back gold money and alliance mobilizers, refreshes the user's note and queues
 * OnLevelChanged. Tutorial completions and steps become numbered states in a local list that is
 * sent by TrackTutorialStepsCmd and can be purged, restored or replayed into CompletedTutorials.
 */
namespace Assets.Model.Base.Gameplay.Users {
	using System.Collections.Generic;
	using System.Linq;
	using Assets.Model.Base.Gameplay.Common;
	using Assets.Model.Base.Gameplay.Common.SceneObjects;
	using Assets.Model.Base.Gameplay.Quests;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.Model.Base.Gameplay.Users.Commands;
	using Assets.Model.Base.Gameplay.Users.Data;

	public class ExperienceWrapper : ExperienceWrapperReadOnly {
		/// <summary>
		/// Tutorial states recorded since the last purge; each send carries the whole list, not
		/// only the newest state.
		/// </summary>
		private readonly List<UserTutorialState> _trackedTutorialStates = new List<UserTutorialState>();

		public ExperienceWrapper(User user, UserWrapper wrapper) : base(user, wrapper) {
		}

		/// <summary>
		/// Базовые обучения
		/// </summary>
		private static readonly UserTutorialId[] BasicTutorials = new[] {
			UserTutorialId.Main,
			UserTutorialId.Items,
			UserTutorialId.BuildUranium,
			UserTutorialId.ResearchImplants,
			UserTutorialId.BuildBarracks,
			UserTutorialId.TrainTrooper,
			UserTutorialId.AttackLocation,
			UserTutorialId.ReadBattleReport
		};

		/// <summary>
		/// Обучения героя
		/// </summary>
		private static readonly UserTutorialId[] HeroTutorials = new[] {
			UserTutorialId.ChoseHero,
			UserTutorialId.CreateHeroItem,
			UserTutorialId.Outro,
			UserTutorialId.Postscript,
		};

		/// <summary>
		/// Re-declares the base property so it can be set here; LevelUp stores the level before the
		/// change, and DownLevel clears it to null.
		/// </summary>
		public new int? OldLevel {
			get { return base.OldLevel; }
			set { base.OldLevel = value; }
		}
		
		public long Experience {
			get { return AccountData.Experience; }
			set { AccountData.Experience = value; }
		}
		
		/// <summary>
		/// The RewardUndoState made here is not kept, so the caller cannot see whether a level-up
		/// happened.
		/// </summary>
		public void AddPointsForObject(SceneObject sceneObject) {
			var points = GetPoints(sceneObject, false);
			AddPoints(new RewardUndoState(), points);
		}

		public void MarkTutorialCompleted(UserTutorialId id, UserTutorialAction action) {
			// Skipping may complete a whole group of tutorials (see SkipTutorial); any other
			// action completes only this id.
			if (action == UserTutorialAction.ExitSkip) {
				SkipTutorial(id);
			}
			else {
				CompletedTutorials[id] = true;
			}

			// The step is copied from the previous state, so the completion record repeats the
			// last step reached.
			var tutorialState = new UserTutorialState {
				StateId = CommonData.NextTutorialStateId++,
				TutorialId = id,
				Step = CommonData.LastTutorialState.Step,
				TrackingTime = AppModel.ServerTime.UtcNow,
				Action = action
			};
			CommonData.LastTutorialState = tutorialState;
			_trackedTutorialStates.Add(tutorialState);

			// A copy of the list is passed, so later additions do not change the command's input.
			new TrackTutorialStepsCmd(_trackedTutorialStates.ToList()).Execute();
		}

		public void MarkStepCompleted(UserTutorialId id, string step, bool ignoreSendingCmd) {
			var tutorialState = new UserTutorialState {
				StateId = CommonData.NextTutorialStateId++,
				TutorialId = id,
				Step = step,
				TrackingTime = AppModel.ServerTime.UtcNow,
			};
			CommonData.LastTutorialState = tutorialState;
			_trackedTutorialStates.Add(tutorialState);

			// With ignoreSendingCmd the state is only queued; it goes out with the next send or
			// purge.
			if (!ignoreSendingCmd) {
				new TrackTutorialStepsCmd(_trackedTutorialStates.ToList()).Execute();
			}
		}

		private void SkipTutorial(UserTutorialId id) {
			// Ids outside both groups complete alone; an id in a group completes every tutorial of
			// that group, e.g. skipping TrainTrooper also marks Main through ReadBattleReport.
			if (!BasicTutorials.Contains(id) && !HeroTutorials.Contains(id)) {
				CompletedTutorials[id] = true;
				return;
			}

			if (BasicTutorials.Contains(id)) {
				foreach (var tutorial in BasicTutorials) {
					CompletedTutorials[tutorial] = true;
				}
			}

			if (HeroTutorials.Contains(id)) {
				foreach (var tutorial in HeroTutorials) {
					CompletedTutorials[tutorial] = true;
				}
			}
		}

		/// <summary>
		/// Hands the tracked states to the caller and empties the list; UndoPurgeTutorialSteps puts
		/// a batch back.
		/// </summary>
		public List<UserTutorialState> PurgeTutorialSteps() {
			var result = _trackedTutorialStates.ToList();
			_trackedTutorialStates.Clear();
			return result;
		}

		/// <summary>
		/// Replays tracked states into user data: each completed state marks its tutorial, and the
		/// state with the highest StateId becomes LastTutorialState, wherever it sits in the list.
		/// </summary>
		public void ApplyTutorialSteps() {
			if (!_trackedTutorialStates.Any()) {
				return;
			}

			UserTutorialState lastState = null;
			foreach (var tutorialState in _trackedTutorialStates) {
				if (lastState == null || tutorialState.StateId > lastState.StateId) {
					lastState = tutorialState;
				}

				if (tutorialState.IsCompleted) {
					CompletedTutorials[tutorialState.TutorialId] = true;
				}
			}

			if (lastState != null) {
				CommonData.LastTutorialState = lastState;
			}
		}

		public void UndoPurgeTutorialSteps(List<UserTutorialState> steps) {
			_trackedTutorialStates.AddRange(steps);
		}

		public void AddPoints(RewardUndoState rewardState, long amount) {
			if (amount < 0) {
				Log.WarnFormat("Negative experience points amount to add");
				return;
			}

			Experience += amount;
			var levelsToAdd = 0;

			//проверяем на левелап
			for (var nextLevel = Level + 1; nextLevel <= 100; nextLevel++) {
				if (StaticData.Current.UserLevelData.PointsForLevel[nextLevel - 1] <= Experience) {
					levelsToAdd++;
				}
				else {
					break;
				}
			}

			if (levelsToAdd > 0) {
				LevelUp(rewardState, levelsToAdd);
			}

			OnChanged.Enqueue();
		}

		public void RemovePoints(RewardUndoState rewardState, long amount) {
			if (amount < 0) {
				Log.WarnFormat("Negative experience points amount to add");
				return;
			}

			Experience -= amount;
			var levelsToRemove = 0;

			//проверяем на уровень вниз
			for (var nextLevel = Level; nextLevel >= 1; nextLevel--) {
				if (StaticData.Current.UserLevelData.PointsForLevel[nextLevel - 1] > Experience) {
					levelsToRemove++;
				}
				else {
					break;
				}
			}

			if (levelsToRemove > 0) {
				DownLevel(rewardState, levelsToRemove);
			}
		}

		private void LevelUp(RewardUndoState rewardState, int numberOfLevels) {
			// Marks the undo state as levelled up; OldLevel keeps the level before the change,
			// which the mobilizer range below needs.
			rewardState.LevelUp = true;
			OldLevel = AccountData.Level;

			AccountData.Level += numberOfLevels;

			// The gold grant scales with the levels gained, e.g. two levels give twice
			// GoldMoneyForLevelUp.
			var lootGm = StaticData.Current.UserLevelData.GoldMoneyForLevelUp * numberOfLevels;
			User.Resources.Add(Resources.FromGoldMoney(lootGm));
			
			OnSkillsLevelUp(OldLevel.Value);
			var mobilizers = StaticData.Current.UserLevelData.MobilizersForLevel;
			// The range runs from the level after the old one up to the new level, included.
			for (var i = OldLevel.Value + 1; i <= Level; i++) {
				if (mobilizers.ContainsKey(i)) {
					AllianceData.MobilizersCount += mobilizers[i];
				}
			}

			AppModel.UserNotes.UpdateLevel(AppModel.UserId, AccountData.Level);
			OnLevelChanged.Enqueue();
		}

		private void DownLevel(RewardUndoState rewardState, int numberOfLevels) {
			var oldLevel = AccountData.Level;
			AccountData.Level -= numberOfLevels;
			OldLevel = null;

			// Takes back the same gold per level that LevelUp grants, so a drop mirrors a gain.
			var lootGm = StaticData.Current.UserLevelData.GoldMoneyForLevelUp * numberOfLevels;
			User.Resources.Substract(Resources.FromGoldMoney(lootGm));

			OnSkillsLevelDown(oldLevel);

			var mobilizers = StaticData.Current.UserLevelData.MobilizersForLevel;
			// Level is already lowered here, so the range runs from the level after the new one
			// up to the old one, included.
			for (var i = Level + 1; i <= oldLevel; i++) {
				if (mobilizers.ContainsKey(i)) {
					AllianceData.MobilizersCount -= mobilizers[i];
				}
			}

			AppModel.UserNotes.UpdateLevel(AppModel.UserId, AccountData.Level);
			OnLevelChanged.Enqueue();
		}

		private void OnSkillsLevelUp(int oldLevel) {
		}

		private void OnSkillsLevelDown(int oldLevel) {
		}
	}
}
