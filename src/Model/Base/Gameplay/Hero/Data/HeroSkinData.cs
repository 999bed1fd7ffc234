/*
 * Keeps the hero's current skin id, which is set directly by ChangeHeroSkin or merged from
 * incoming state by Update; Update queues HeroSkinChanged only when the id differs. HeroSkinType
 * is the static description of a skin, with a localized name and large and small image urls.
 */
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class HeroSkinData : IUpdatable<HeroSkinData>
  {
    [Json(IsTransient = false, Name = "cs")]
    public int? CurrentSkinId;

    public void ChangeHeroSkin(int newSkinId)
    {
      // Unlike Update, this queues no change event.
      CurrentSkinId = newSkinId;
    }

    public void Update(UserEditContext user, HeroSkinData other)
    {
      if(CurrentSkinId!=other.CurrentSkinId)
      {
        CurrentSkinId = other.CurrentSkinId;
        user.Hero.HeroSkinChanged.Enqueue();
      }
    }

    public int CalcHash()
    {
      // An unset skin hashes to 0.
      int result = CurrentSkinId.HasValue ? CurrentSkinId.GetHashCode() : 0;
      return result;
    }
  }

  public class HeroSkinType
  {
    [Json(IsTransient = false, Name = "i")]
    public int Id;

    [Json(IsTransient = false, Name = "m")]
    public Assets.Model.Base.Common.Localization.LocalizedText Name;

    //Урл скина в полную силу / в большую графику
    [Json(IsTransient = false, Name = "u")]
    public string Url;

    //Урл скина в полску/уменьшенную
    [Json(IsTransient = false, Name = "us")]
    public string UrlSmall;
  }
}
