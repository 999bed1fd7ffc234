/*
 * Gives a read-only view of a user's level, experience, sign-in and registration data, taken from
 * the account, alliance and common sections captured when the object is built. It decides novice
 * protection from the normalization time and static limits. It computes the experience points for
 * building, upgrading or learning a scene object from static level data and shop prices. It also
 * answers tutorial-state queries, creating the tutorial dictionary on first use.
 */
namespace Assets.Model.Base.Gameplay.Users
{
  using System;
  using System.Collections.Generic;
  using System.Reflection;

  using Assets.Model.Base.Common.Events;
  using Assets.Model.Base.Common.Logging;
  using Assets.Model.Base.Gameplay.Alliances.Data;
  using Assets.Model.Base.Gameplay.Common;
  using Assets.Model.Base.Gameplay.Common.SceneObjects;
  using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
  using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
  using Assets.Model.Base.Gameplay.Static;
  using Assets.Model.Base.Gameplay.Static.Data;
  using Assets.Model.Base.Gameplay.Users.Data;

  public abstract class ExperienceWrapperReadOnly
  {
    /// <summary>
    /// These section references are taken once, in the constructor, through MustBeUpdatable.
    /// </summary>
    protected readonly UserAccount AccountData;

    protected readonly UserAllianceData AllianceData;

    protected readonly UserCommonData CommonData;

    protected readonly UserWrapper User;

    protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Exposed for listeners; nothing in this class raises either event.
    /// </summary>
    public UserEvent OnChanged = new UserEvent("Experience.OnChanged");

    public UserEvent OnLevelChanged = new UserEvent("Experience.OnLevelChanged");

    protected ExperienceWrapperReadOnly(User user, UserWrapper wrapper)
    {
      this.AccountData = user.GameData.Account.MustBeUpdatable();
      this.AllianceData = user.GameData.AllianceData.MustBeUpdatable();
      this.CommonData = user.GameData.CommonData.MustBeUpdatable();

      this.User = wrapper;
    }

    public int Level
    {
      get
      {
        return this.AccountData.Level;
      }
    }

    /// <summary>
    /// Only derived classes can set this; it stays null until they do.
    /// </summary>
    public int? OldLevel { get; protected set; }

    public long Experience
    {
      get
      {
        return this.AccountData.Experience;
      }
    }

    public DateTime? PrevSignInTime
    {
      get
      {
        return this.CommonData.LastSignInTimePrev;
      }
    }

    public DateTime RegistratinTime
    {
      get
      {
        return this.CommonData.RegistrationTime;
      }
    }

    /// <summary>
    /// Protected while the days from registration to the normalization time are at most
    /// SkilledUserDays, and, when SkilledUserLevel is above 0, the level is at most that limit. A
    /// limit of 0 or less turns off the level check. For example, with 3 days allowed and
    /// registration 2.5 days ago, the user is protected.
    /// </summary>
    public bool IsUserUnderNoviceProtection()
    {
      var maximumDays = StaticData.Current.SkilledUserDays;
      var maximumLevel = StaticData.Current.SkilledUserLevel;
      return (this.User.Normalization.Time - this.User.Experience.RegistratinTime).TotalDays <= maximumDays && (maximumLevel <= 0 || this.User.Experience.Level <= maximumLevel);
    }

    public int GetPoints(SceneObject sceneObject, bool forNextLevel)
    {
      if (sceneObject == null)
      {
        throw new ArgumentNullException("sceneObject");
      }

      // Without forNextLevel the object's current level is used as is.
      int level = sceneObject.Level;

      if (forNextLevel)
      {
        // The target is the next level, plus one more while an upgrade is running. A level-2
        // object in progress therefore scores for level 4.
        level++;

        if (sceneObject.InProgress)
        {
          level++;
        }

        var saleableInfo = sceneObject.Type.SaleableInfo;
        // The two ore types return the functional upgrade points at once, before the max-level
        // check and the building rules.
        if (sceneObject.TypeId == BuildingTypeId.BuildingIdUraniumOre
            || sceneObject.TypeId == BuildingTypeId.BuildingIdTitaniumOre)
        {
          return StaticData.Current.UserLevelData.BuildingFunctionalUpgradePoints;
        }

        // A type with 5 levels and a target of 6 scores 0.
        if (saleableInfo.LevelsCount < level)
        {
          // Maximal level reached
          return 0;
        }
      }

      bool isBuilding = sceneObject.Type.IsBuilding;
      bool isFunctionalType = isBuilding && sceneObject.Type.BuildingInfo.IsFunctional;
      bool applyBonusForBuilding = isBuilding && !sceneObject.Type.BuildingInfo.NotApplyBonusForBuilding;

      bool isTechnology = sceneObject.Type.IsTechnology;
      bool isTechnologyWithDrawings = isTechnology
          && UserReadContext.Current.Technologies.TechnologyRequiresDrawings(sceneObject.Type);

      // Anything that is neither a building nor a technology throws; the check comes after the
      // type flags are read.
      if (!isTechnology && !isBuilding)
      {
        throw new InvalidOperationException("Method could add points for buildings or technologies only");
      }

      // Level 1 means a first build or first learn; anything higher is an upgrade.
      bool forUpgrade = level > 1;

      StaticUserLevelData userLevelData = StaticData.Current.UserLevelData;
      int points = 0;

      if (isBuilding)
      {
        if (isFunctionalType && !forUpgrade)
        {
          points = userLevelData.BuildingFunctionalPoints;
        }

        if (isFunctionalType && forUpgrade)
        {
          points = userLevelData.BuildingFunctionalUpgradePoints;
        }

        if (!isFunctionalType)
        {
          BuildingTypeInfo building = sceneObject.Type.BuildingInfo;

          // A building with no defensive kind is not a defensive structure.
          DefensiveKind? defenseType = building.DefensiveKind;

          // The price is taken at the target level. Defensive kinds score the gold cost divided by
          // 5 and truncated, so 12 gold gives 2. Other non-functional buildings score their SizeX
          // times SizeY area only when they cost gold and both sizes are set; otherwise they score
          // 0.
          Resources resources = this.User.Shop.GetPrice(sceneObject.Type, level);
          if (defenseType == DefensiveKind.Gate
              || defenseType == DefensiveKind.Wall
              || defenseType == DefensiveKind.Tower
              || defenseType == DefensiveKind.DefenseObjects
              || defenseType == DefensiveKind.Road)
          {
            points = (int)(resources.GoldMoney / 5.0);
          }
          else if (resources.GoldMoney > 0 && sceneObject.Type.GraphicsInfo.SizeX.HasValue
                   && sceneObject.Type.GraphicsInfo.SizeY.HasValue)
          {
            points = sceneObject.Type.GraphicsInfo.SizeX.Value * sceneObject.Type.GraphicsInfo.SizeY.Value;
          }
        }

        // NotApplyBonusForBuilding zeroes the score of every building rule above.
        if (!applyBonusForBuilding)
        {
          points = 0;
        }
      }

      if (isTechnology)
      {
        if (forUpgrade)
        {
          points = userLevelData.TechnologyUpgradePoints;
        }
        else
        {
          // For a first learn, technologies that need drawings score differently from plain ones.
          // The drawing check goes through the current global read context.
          points = isTechnologyWithDrawings ? userLevelData.TechnologyWithDrawingsLearnedPoints : userLevelData.TechnologyLearnedPoints;
        }
      }

      return points;
    }

    #region Tutorials

    /// <summary>
    /// Собственно, тут и хранится состояние туториалов пользователя
    /// </summary>
    protected Dictionary<UserTutorialId, bool> CompletedTutorials
    {
      get
      {
        // Created lazily and stored back on CommonData, so entries added through this property
        // persist in the user data.
        return this.CommonData.CompletedTutorials ??
               (this.CommonData.CompletedTutorials = new Dictionary<UserTutorialId, bool>());
      }
    }

    /// <summary>
    /// Завершен ли?
    /// </summary>
    public bool IsTutorialCompleted(UserTutorialId id)
    {
      bool result;
      // A missing entry and an entry set to false both count as not completed.
      return this.CompletedTutorials.TryGetValue(id, out result) && result;
    }

    /// <summary>
    /// Последнее незавершенное обучение пользователя.
    /// </summary>
    public UserTutorialState GetLastTutorialStep()
    {
      // A completed last state and a missing last state both return null.
      if (this.CommonData.LastTutorialState != null && this.CommonData.LastTutorialState.IsCompleted)
      {
        return null;
      }

      return this.CommonData.LastTutorialState;
    }

    #endregion
  }
}
