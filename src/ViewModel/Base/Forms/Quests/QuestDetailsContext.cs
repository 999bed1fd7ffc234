using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.Views.Base.Controls.MainScene.Map;

namespace Assets.ViewModel.Base.Forms.Quests
{
  public class QuestDetailsContext : FormContext<QuestDetailsContext.State>
  {
    public const int QuestRaidLevelProtorypeId = 40000;
    public const int QuestRaidMaxHelpLevel = 5;

    private QuestBonuses _bonuses;

    public readonly StringProperty   Title              = new StringProperty();
    public readonly BoolProperty     IsCompleted        = new BoolProperty();
    public readonly Property<SceneObjectType> ObjectType = new Property<SceneObjectType>();
    public readonly StringProperty   IconUrl            = new StringProperty();
    public readonly IntProperty      StatsLevel         = new IntProperty();
    public readonly StringProperty   Description        = new StringProperty();
    public readonly StringProperty   Steps              = new StringProperty();
    public readonly BoolProperty     StepsVisibility    = new BoolProperty();

    public readonly BoolProperty     IsInProgress       = new BoolProperty();
    public readonly StringProperty   ProgressText       = new StringProperty();
    public readonly BoolProperty     BoostEnabled       = new BoolProperty();
    public readonly BoolProperty     FreeBoostEnabled   = new BoolProperty();
    public readonly BoolProperty     ShowCancel         = new BoolProperty();
    public readonly BoolProperty     ShowGotoButton     = new BoolProperty();

    public readonly IntProperty      CurrentValue       = new IntProperty();
    public readonly IntProperty      MaxQuestValue      = new IntProperty();
    public readonly IntProperty      QuestProgressSteps = new IntProperty();
    public readonly BoolProperty     IsCompletionByTime = new BoolProperty();
    public readonly FloatProperty    QuestProgress      = new FloatProperty();
    public readonly FloatProperty    LeftTime           = new FloatProperty();

    public readonly BoolProperty                                 IsBundleImage       = new BoolProperty();
    public readonly BoolProperty                                 IsRaidQuest         = new BoolProperty();
    public readonly BoolProperty                                 ShowRaidDescription = new BoolProperty();

    public readonly Collection<RaidLocationItem>     Locations = new Collection<RaidLocationItem>();
    public readonly Collection<TrophyItemContext>    Trophies  = new Collection<TrophyItemContext>();
    
    private bool _isBoostProcessInProgress;
    private readonly SceneObjectFinder _targetSceneObjectFinder = new SceneObjectFinder();

    public QuestDetailsContext()
    {
    }

    protected override void Subscribe(UserReadContext user)
    {
      var state = CurrentState.QuestStateFinder.GetCorrespondingObject(user);
      Subscriber.Enable(user.Quests.QuestStateChanged, s => s.QuestId == state.QuestId);

      // Only building, technology, troop and stats completions change without a quest state event,
      // so only these also refresh on normalization.
      if (state.Completions != null && state.Completions.AotAny())
      {
        var completion = state.Completions[0];
        if (completion.ByBuilding != null || completion.ByTechnology != null || completion.ByTroops != null ||
            completion.ByStats != null)
        {
          // Run once now so progress fields are filled before the first normalization arrives.
          OnStatusChanged(user);
          Subscriber.EnableOnNormalized();
        }
      }
    }

    protected override void RefreshOnNormalized(UserReadContext user)
    {
      OnStatusChanged(user);
    }

    protected override void Initialize(UserReadContext user)
    {
      CanGoBack.Set(true);
    }

    protected override void Refresh(UserReadContext user)
    {
      var state   = CurrentState.QuestStateFinder.GetCorrespondingObject(user);
      var quest   = user.Quests[state.QuestId];
      var type    = QuestsHelper.FetchTargetSot(state);

      // Bonuses held on the state take priority, and the quest's own bonuses are the fallback when
      // the state has none. OnClaimRewards uses the same field, so it claims what is shown.
      _bonuses = state.Bonuses;
      if (_bonuses == null || _bonuses.IsEmpty())
      {
        _bonuses = quest.Bonuses;
      }

      Title.Set(user.Quests.GetQuestTitle(state, quest, type));
      IsCompleted.Set(state.StateId == QuestStateId.Completed);
      ObjectType.Set(type);
      if (quest.CategoryId == QuestCategoryId.Raid)
      {
        // Raid quests encode their raid level as the prototype id above this base, e.g. prototype
        // 40003 gives level 3. First throws if no non-event location has that level.
        var raidLevel = quest.PrototypeId - QuestRaidLevelProtorypeId;

        //Fetch the first non-event raid of this level.
        var raid = user.Raids.Locations.First(l => l.Level == raidLevel && !l.IsEventLocation);

        IconUrl.Set(GlobalMapUtils.GetRaidLocationSpriteName(raid.Closed, 
                (int)raid.Type.Id, false, true));
      }
      else
      {
        IconUrl.Set(user.Quests.GetQuestIcon(state, quest, type));
      }

      if (state.Completions != null && state.Completions.AotAny() &&
          state.Completions[0].ByStats != null)
      {
        var completionByStats = state.Completions[0].ByStats;
        // While the quest is open the shown level is one below the target level, as the target
        // level is not yet reached. When completed, the target level itself is shown.
        StatsLevel.Set(IsCompleted ? completionByStats.Level : completionByStats.Level - 1);
      }
      else
      {
        StatsLevel.Set(0);
      }

      Description.Set(user.Quests.GetQuestDescription(state, quest));
      string stepsStr = String.Empty;
      if (quest.TextSteps != null && quest.TextSteps.AotAny())
      {
        var count = quest.TextSteps.Count();

        // We need all steps except the last one.
        for (int i = 0; count > 1 && i < count - 1; i++)
        {
          var s = quest.TextSteps[i];
          stepsStr += (string)s + "\n";
        }
        stepsStr += (string)quest.TextSteps[count - 1];
      }

      Steps.Set(stepsStr);
      StepsVisibility.Set((!IsCompleted.Value) && (Steps.Value.Length > 0));

      ShowGotoButton.Set(QuestsHelper.NeedGotoButton(user, state));
      SetRaidsState(user, quest, state);

      Trophies.Set(GetTrophies(_bonuses));

      IsBundleImage.Set((type != null && (type.IsTechnology)) ||
                        (quest != null && quest.CategoryId == QuestCategoryId.Raid) ||
                        state.IsMonsterQuest);
    }

    private void SetRaidsState(UserReadContext user, Quest quest, QuestState state)
    {
      IsRaidQuest.Set(quest.CategoryId == QuestCategoryId.Raid);
      // Cleared first so a non-raid or completed quest shows no locations left from an earlier
      // refresh.
      Locations.Set(null);

      if (!IsRaidQuest) return;

      var raidLevel = quest.PrototypeId - QuestRaidLevelProtorypeId;
      if (state.StateId != QuestStateId.Completed && user.Raids != null && user.Raids.Locations != null)
      {
        var suitableLocations = user.Raids.Locations
            .Where(l => l.Level == raidLevel && !l.IsEventLocation);

        foreach (var location in suitableLocations)
        {
          RaidLocationType raidKind = StaticData.GetRaidLocationType(location.TypeId);

          // Defensive locations below the max help level are skipped only when more than one
          // location matches, so a lone defensive location is still listed. Count() re-runs the
          // Where query on every pass.
          if (suitableLocations.Count() > 1
              && location.Level < QuestRaidMaxHelpLevel
              && raidKind.KindId == RaidLocationKindId.Defensive)
            continue;

          var locationItem = new RaidLocationItem();
          locationItem.Set(user, location);
          Locations.Add(locationItem);
        }
      }

      // The raid description shows only when exactly one location is listed. It is hidden when
      // there are none, such as for a completed quest.
      ShowRaidDescription.Set(Locations.Count == 1);
    }

    private void OnStatusChanged(UserReadContext user)
    {
      var state = CurrentState.QuestStateFinder.GetCorrespondingObject(user);

      //Description changes
      if (IsCompleted.Value != (state.StateId == QuestStateId.Completed))
      {
        var quest = user.Quests[state.QuestId];
        Description.Set(user.Quests.GetQuestDescription(state, quest));
      }

      IsCompleted.Set(state.StateId == QuestStateId.Completed);

      string progressString = String.Empty;
      long count = 0;
      long maxCount = 0;
      if (state.Completions != null && state.Completions.AotAny())
      {
        var firstCompletion = state.Completions[0];
        QuestsHelper.GetCounts(user, firstCompletion, ref count, ref maxCount);

        progressString = (maxCount > 1 || firstCompletion.ByTroops != null) 
                        ? QuestsHelper.BuildCountedProgressString(count, maxCount) 
                        : QuestsHelper.BuildSoProgressString(user, state);

        CurrentValue.Set((int)count);
        MaxQuestValue.Set((int)maxCount);
        // One more step than the target count, so a target of 3 gives 4 steps, covering 0 through
        // 3.
        QuestProgressSteps.Set((int)maxCount + 1);

        if (firstCompletion.ByStats != null)
        {
          StatsLevel.Set(IsCompleted ? firstCompletion.ByStats.Level : 
                                       firstCompletion.ByStats.Level - 1);
        }
      }



      IsInProgress.Set(progressString.Length > 0);
      ProgressText.Set(progressString);

      //TargetData
      SceneObject so = QuestsHelper.FetchTargetSo(user, state);
      _targetSceneObjectFinder.SetObject(so);

      //time progress is allowed only for single-objective quests
      if (maxCount == 1 && so != null)
      {
        Resources price = user.Shop.GetInstantObjectBoostPrice(so);
        double cost = price != null ? user.Shop.GetInstantObjectBoostPrice(so).GoldMoney : 0;
        // This overrides the IsInProgress set from the progress text: with a single target, the
        // quest counts as in progress only while construction has started and the quest is not
        // done.
        IsInProgress.Set(so.ConstructionInfo.ConstructionStartTime.HasValue && !state.IsCompleted);
        IsCompletionByTime.Set(so.ConstructionInfo.ConstructionStartTime.HasValue);

        if (so.ConstructionInfo.LeftTime != null)
          LeftTime.Set((float)so.ConstructionInfo.LeftTime.Value.TotalSeconds);

        if (so.ConstructionInfo.Progress != null)
          QuestProgress.Set(so.ConstructionInfo.Progress.Value / 100f);

        // A boost whose gold price is at most 0.0001 counts as free, which also covers a missing
        // price (cost 0). Free boost and paid boost are mutually exclusive.
        FreeBoostEnabled.Set(IsInProgress && cost <= 0.0001);
        BoostEnabled.Set(IsInProgress && !FreeBoostEnabled);
        ShowCancel.Set(IsInProgress && user.Shop.GetCancelTimeLeftSeconds(so) != null && so.IsBuilt);
      }
      else
      {
        FreeBoostEnabled.Set(false);
        BoostEnabled.Set(false);
        ShowCancel.Set(false);
        IsCompletionByTime.Set(false);

        LeftTime.Set(0f);
        QuestProgress.Set(0f);
      }

      // A completed quest no longer changes, so normalization refreshes stop.
      if (state.StateId == QuestStateId.Completed)
      {
        Subscriber.DisableOnNormalized();
      }

      ShowGotoButton.Set(QuestsHelper.NeedGotoButton(user, state));
    }

    /// <summary>
    /// Builds the reward list in a fixed order: experience, troops, crystals, silver, other
    /// resources, items, materials, hero experience.
    /// </summary>
    private IEnumerable<TrophyItemContext> GetTrophies(QuestBonuses bonus)
    {
      var trophies = new List<TrophyItemContext>();
      if (bonus.Experience > 0)
      {
        trophies.Add(new TrophyItemContext().SetPointsItem(TrophyHelper.Types.Experience, bonus.Experience));
      }
      if (bonus.Troops != null)
      {
        trophies.AddRange(bonus.Troops.CountByType.Select(troop => 
                    new TrophyItemContext().SetTroopItem((TroopsTypeId)troop.Key, troop.Value)));
      }

      if (bonus.Resources != null)
      {
        var earnedResource = bonus.Resources;
        // Amounts at or below 0.0001 are treated as zero to absorb floating-point noise.
        if (earnedResource.GoldMoney > 0.0001)
        {
          trophies.Add(new TrophyItemContext().SetCrystalItem(earnedResource.GoldMoney));
        }
        if (earnedResource.Silver > 0.0001)
        {
          trophies.Add(new TrophyItemContext().SetSilverItem(earnedResource.Silver));
        }
        if (earnedResource.Uranium > 0.0001 || earnedResource.Titanite > 0.0001 || earnedResource.Money > 0.0001)
        {
          // The gold amount is zeroed on a clone because gold already has its own crystal trophy
          // above. The clone keeps the bonus itself unchanged.
          var resWithoutFreeMoney = earnedResource.Clone();
          resWithoutFreeMoney.GoldMoney = 0;
          trophies.Add(new TrophyItemContext().SetResourceItem(resWithoutFreeMoney));
        }
      }

      if (bonus.Items != null)
      {
        trophies.AddRange(ItemsHelper.GetItemsTrophies(bonus));
      }

      if (bonus.MaterialsCountByGradeAndType != null)
      {
        foreach (var typeIdToCountOfMaterial in bonus.MaterialsCountByGradeAndType)
        {
          var grade = typeIdToCountOfMaterial.Key;
          var materialCounts = typeIdToCountOfMaterial.Value;

          // The array index is the item grade, so index i maps to (ItemGradeId)i. Zero counts are
          // skipped.
          for (int i = 0; i < materialCounts.Length; i++)
          {
            if (materialCounts[i] > 0)
            {
              trophies.Add(new TrophyItemContext().SetMaterial(grade, (ItemGradeId)i, materialCounts[i]));
            }
          }
        }
      }

      if (bonus.HeroExperience > 0) 
      {
        trophies.Add(new TrophyItemContext().SetPointsItem(TrophyHelper.Types.HeroExperience, bonus.HeroExperience));
      }

      return trophies;
    }

    private void OnClaimRewards()
    {
      // After the reward is claimed, the form is closed, then the quest is closed on the server.
      // The notification fires only if that close succeeds.
      QuestsHelper.ClaimReward(_bonuses, () =>
      {
        IsCompleted.Set(false);
        OnBackClick();

        new CloseQuestCmd(CurrentState.QuestStateFinder.GetCorrespondingObject(), null).IfOk(cmd =>
        {
          AppModel.Notifications.PushLocalizedNotification(
            Localizer.Instance.Localize("notification-reward", _bonuses.GetEarnedTrophiesStr()),
            Model.Base.Gameplay.Users.Data.NotificationGroupId.ItemsUse);
        }).Execute();
      });
    }

    private void OnGotoClick()
    {
      // A quest's own client action takes priority over the default navigation to the quest
      // target.
      if (CurrentState.QuestId.HasValue)
      {
        using (var user = AppModel.ReadUser())
        {
          var quest = user.Quests[CurrentState.QuestId.Value];

          if (quest != null && quest.ClientAction != null)
          {
            NavigationHelper.PerformClientAction(quest.ClientAction);
            return;
          }
        }
      }

      var state = CurrentState.QuestStateFinder.GetCorrespondingObject();
      QuestsHelper.GotoQuest(state);
    }

    private void OnBoostClick()
    {
      SceneObject obj = _targetSceneObjectFinder.GetCorrespondingObject();

      if (FreeBoostEnabled)
      {
        // This flag blocks cancel while a free boost command is running. It is cleared on success,
        // cancel or error alike.
        _isBoostProcessInProgress = true;
        var boost = new BuyBoostTdrCmd(obj.IsBuilding ? BoostTypeId.Building : BoostTypeId.Technology, 
                                       obj, null, withoutConfirm: false);

        boost.IfCancelledOrError(lmbd =>
        {
          _isBoostProcessInProgress = false;
          // Reset the cached target so the next lookup finds the object again after it changes.
          _targetSceneObjectFinder.Reset();
        }).IfFinished(lmbd =>
        {
          _isBoostProcessInProgress = false;
          _targetSceneObjectFinder.Reset();
        }).Execute();
      }
      else
      {
        AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(obj));
      }
    }

    private void OnCancelPressed()
    {
      // Cancel is ignored while a free boost is running.
      if (_isBoostProcessInProgress)
      {
        return;
      }

      SceneObject obj = _targetSceneObjectFinder.GetCorrespondingObject();
      new CancelBuyCmd(obj).IfOk(lmbd =>
      {
        // On a successful cancel the progress shown is cleared right away, without waiting for the
        // next status refresh.
        QuestProgress.Set(0f);
        ProgressText.Set(String.Empty);
        IsInProgress.Set(false);
        _targetSceneObjectFinder.Reset();
      }).Execute();
    }

    public class State
    {
      public int? QuestId;
      public QuestStateFinder QuestStateFinder = new QuestStateFinder();

      /// <summary>
      /// questId is optional. Without it, goto uses the state's target rather than the quest's
      /// client action.
      /// </summary>
      public State(QuestState qs, int? questId = null)
      {
        QuestStateFinder.SetObject(qs);
        QuestId = questId;
      }

      /// <summary>
      /// Lets the form open from a prototype, so the finder resolves the matching quest state
      /// later.
      /// </summary>
      public State(QuestPrototypeId prototype)
      {
        QuestStateFinder.SetQuestPrototypeId(prototype);
      }

      public State()
      {
      }
    }
  }
}
