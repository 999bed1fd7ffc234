/*
 * Builds the black-market skin list from the static sector skin types and publishes it through
 * Collection. Initialize only copies the animated-skins tab flag from feature settings. Each
 * Refresh rebuilds the whole list: it skips invisible skin types the user has not bought, wraps
 * every other type in a Skin, and sorts the result by Order.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.BlackMarket.Items;

namespace Assets.ViewModel.Base.Forms.BlackMarket
{
   public class SkinsTabContext : RefreshableContext
   {
      public readonly Collection<Skin> Collection = new Collection<Skin>();
      public readonly IntProperty TabIndex = new IntProperty(0);
      public readonly BoolProperty ShowAnimatedSkinsTab = new BoolProperty();

      protected override void Initialize(UserReadContext user)
      {
         ShowAnimatedSkinsTab.Set(AppModel.Settings.Features.BlackMarket.ShowAnimatedSkinsTab);
      }

      protected override void Refresh(UserReadContext user)
      {
         Reload(user);
      }

      private void Reload(UserReadContext user)
      {
         var skins = new List<Skin>();
      
         foreach (var sectorSkinType in StaticData.Current.SectorSkinTypes)
         {
            // An invisible skin type is listed only if the user has purchased it. A null
            // CitySkinsData counts as nothing purchased, so every invisible type is skipped.
            if (sectorSkinType.Status == SectorSkinTypeStatuses.Invisible &&
                (user.RawGameData.CitySkinsData == null ||
                !user.RawGameData.CitySkinsData.PurchasedSkinTypeIds.Contains(sectorSkinType.Id)))
            {
               continue;
            }

            var skin = new Skin();
            skin.Set(user, sectorSkinType);

            skins.Add(skin);
         }

         // Sorts ascending by Order, and equal orders compare as 0. List.Sort is not stable, so
         // skins with the same Order may come out in any relative order.
         skins.Sort((a, b) => a.Order > b.Order ? 1 : a.Order < b.Order ? -1 : 0);
         
         // Replaces the collection contents with the freshly built list rather than adding to it.
         Collection.Set(skins);
      }

   }
}
