/*
 * Level-up popup. Set builds the localized level and experience texts, plus a gift list with one
 * crystal item that holds the gold-money reward summed over every level gained. ClosePopup closes
 * first and then runs the optional callback from State.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Popups
{
  public class LevelUpContext : PopupContext<LevelUpContext.State>
  {
    protected int DeltaLevel;
    public readonly StringProperty Level = new StringProperty();
    public readonly StringProperty Text = new StringProperty();
    public readonly Collection<TrophyItemContext> Gifts = new Collection<TrophyItemContext>();

    protected override void Set()
    {
      var localizer = Localizer.Instance;
      Level.Set(string.Format("{0} {1}", localizer.Localize("forms-formLevelUp_level"), CurrentState.NewLevel));
      Text.Set(string.Format("{0} {1} {2} {3}", localizer.Localize("forms-formLevelUp_you_got"),
                                                CurrentState.Experience, localizer.Localize("forms-formLevelUp_you_got_exp"),
                                                localizer.Localize("forms-formLevelUp_reached_new_level")));
      
      DeltaLevel = CurrentState.NewLevel - CurrentState.OldLevel;
      int goldMoneyReward = 0;
      // Each level after OldLevel up to NewLevel adds GoldMoneyForLevelUp, so going from 3 to 5
      // counts levels 4 and 5 for twice the reward. If NewLevel is not above OldLevel, the sum
      // stays 0 and no gift is added.
      for (int i = CurrentState.OldLevel + 1; i <= CurrentState.NewLevel; i++)
      {
        goldMoneyReward += StaticData.Current.UserLevelData.GoldMoneyForLevelUp;
      }
      List<TrophyItemContext> gifts = new List<TrophyItemContext>();
      if (goldMoneyReward > 0)
      {
        gifts.Add(new TrophyItemContext().SetCrystalItem(goldMoneyReward, false));
      }
      Gifts.Set(gifts);
    }

    public void ClosePopup()
    {
      Close(false);
      // The callback runs after Close, and only when set.
      if (CurrentState.Callback != null)
      {
        CurrentState.Callback();
      }
    }

    public class State
    {
      public int OldLevel;
      public int NewLevel;
      public long Experience;
      public System.Action Callback;
    }
  }
}
