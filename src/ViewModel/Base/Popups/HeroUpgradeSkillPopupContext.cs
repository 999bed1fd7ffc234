/*
 * Shows one hero skill's level, requirements and bonuses, and starts its upgrade. Refresh is rerun
 * through the skill change and skill point events. It looks up the skill and its static type by
 * CurrentState.SkillId, builds requirement items from the skill's missing objects, and derives a
 * stage that decides which bonus texts are filled. OnUpgradeSkill checks the hero's sector state
 * and skill points before sending the upgrade command.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay.Users.Data;


namespace Assets.ViewModel.Base.Popups
{
  public class HeroUpgradeSkillPopupContext : PopupContextRefreshable<HeroUpgradeSkillPopupContext.State>
  {
    public readonly StringProperty Name = new StringProperty();
    public readonly IntProperty Level = new IntProperty();
    public readonly IntProperty MaxLevel = new IntProperty();
    public readonly StringProperty IconUrl = new StringProperty();
    public readonly Collection<RelatedObjItemContext> RequiredObjects = new Collection<RelatedObjItemContext>();
    public readonly StringProperty CurrentBonus = new StringProperty();
    public readonly StringProperty NextBonus = new StringProperty();
    public readonly IntProperty Stage = new IntProperty();

    /// <summary>
    /// The order matters: the popup compares stages by their numbers.
    /// </summary>
    public enum Stages
    {
      NotAvaliable,
      Buy,
      Upgrade,
      MaxLevel
    }
    
    /// <summary>
    /// Set and Initialize do nothing, so every value comes from Refresh.
    /// </summary>
    protected override void Set()
    {
      
    }

    protected override void Initialize(UserReadContext user)
    {
    }

    protected override void Subscribe(UserReadContext user)
    {
      Subscriber.Enable<SceneObject>(user.Hero.Skills.OnChanged);
      Subscriber.Enable(user.Hero.Skills.SkillPointsChanged);
    }

    protected override void Refresh(UserReadContext user)
    {
      var skill = user.Hero.Skills[CurrentState.SkillId];
      var type = StaticData.GetObjectType(CurrentState.SkillId);
      // A skill missing from either the hero or the static data throws instead of leaving the
      // popup half filled.
      if (skill == null || type == null)
      {
        throw new ClientLogicException(ErrorCode.Skill_SkillNotFound, "Skill cannot be found by typeId = {0}", CurrentState.SkillId);
      }
      Name.Set(type.Name);
      Level.Set(skill.Level);
      MaxLevel.Set(skill.MaxLevel);
      // The icon always comes from the graphics entry at key 1, whatever the skill level.
      IconUrl.Set(type.GraphicsInfo.LevelDictionary[1].FrameName);
      var items = new System.Collections.Generic.List<RelatedObjItemContext>();
      if (skill.Buyable.MissingObjects != null)
      {
        foreach (RequiredObject relatedObject in skill.Buyable.MissingObjects)
        {
          var context = new RelatedObjItemContext();
          context.Set( relatedObject, false);
          items.Add(context);
        }
      }
      RequiredObjects.Set(items);
      // Missing requirements outrank level: any missing object gives NotAvaliable. Otherwise level
      // 0 gives Buy, a level below the max gives Upgrade, and the rest give MaxLevel. For example,
      // level 2 of 5 with nothing missing is Upgrade.
      Stage.Set(
          (skill.Buyable.MissingObjects != null && skill.Buyable.MissingObjects.Count > 0)
            ? (int) Stages.NotAvaliable
            : skill.Level == 0
                ? (int) Stages.Buy
                : skill.Level < skill.MaxLevel ? (int) Stages.Upgrade : (int) Stages.MaxLevel);
      // Without level infos, the bonus texts keep their previous values.
      if (type.HeroSkillInfo.LevelInfos == null)
      {
        return;
      }
      // LevelInfos is zero-based, so level N's entry sits at index N - 1. At level 2 the current
      // bonus reads index 1 and the next bonus below reads index 2. Only the first effect of a
      // level is shown.
      if ((int)Stage > (int)Stages.Buy)
      {
        var currentEffects = type.HeroSkillInfo.LevelInfos[Level.Value - 1].Effects;
        if (currentEffects != null && currentEffects.Count > 0)
        {
          var effect = currentEffects[0];
          CurrentBonus.Set(effect.ValueTextSignedPercent);
        }
      }
      // At MaxLevel there is no next level, so the next bonus is not read.
      if ((int)Stage < (int)Stages.MaxLevel)
      {
        var nextEffects = type.HeroSkillInfo.LevelInfos[Level.Value].Effects;
        if (nextEffects != null && nextEffects.Count > 0)
        {
          var effect = nextEffects[0];
          NextBonus.Set(effect.ValueTextSignedPercent);
        }
      }
    }

    public void OnCloseClick()
    {
      // The caller's close action runs before the popup closes, and only when one was supplied.
      if (CurrentState != null && CurrentState.CloseAction != null)
      {
        CurrentState.CloseAction();
      }
      Close(false);
    }

    public void OnUpgradeSkill()
    {
      using (var user = AppModel.ReadUser())
      {
        var state = user.Hero.State;
        // An out-of-sector hero or fewer than one skill point gives a notification and sends no
        // command. The user read is released before the command runs.
        if (state == HeroState.OutOfSector)
        {
          AppModel.Notifications.Push("notification-hero_skills_CantUpgradeWhileOutOfSector", NotificationGroupId.None);
          return;
        }
        if (user.Hero.Skills.SkillPoints < 1)
        {
          AppModel.Notifications.Push("notification-hero_skills_NotEnoughPoints", NotificationGroupId.None);
          return;
        }
      }
      new UpgradeHeroSkillCmd(CurrentState.SkillId).Execute();
    }
    
    public class State
    {
      public System.Action CloseAction;
      public int SkillId;
    }
  }
}
