/*
 * Converts a hero state into its localized status line by looking up a fixed localization key for
 * each state; any other state yields an empty string.
 */
using Assets.Model.Base.Common.Localization;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public static class HeroStateEx
  {
    public static string ToLocalizedString(this HeroState state)
    {
      switch(state)
      {
          case HeroState.InSector:
          return Localizer.Instance.Localize("forms-hero_statusLine_InSector"); 
          
          case HeroState.InBunker:
          return Localizer.Instance.Localize("forms-hero_statusLine_InBunker"); 
          
          case HeroState.OutOfSector:
          return Localizer.Instance.Localize("forms-hero_statusLine_OutOfSector"); 
          
          case HeroState.Dead:
          return Localizer.Instance.Localize("forms-hero_statusLine_Dead"); 
          
          // Any state without its own case shows no text.
          default: return string.Empty;
      }
    }
  }
}
