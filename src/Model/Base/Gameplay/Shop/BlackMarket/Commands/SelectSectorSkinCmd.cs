/*
 * Switches the active sector skin to one the player already owns, or clears it with -1. Validate
 * accepts -1 without checks; any other id must exist in static data and be in the purchased list.
 * PreEdit saves the current skin, sets the new one and queues the skin-change event. Undo restores
 * the saved skin and queues the event again.
 */
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands
{
    public class SelectSectorSkinCmd : UserEditCmd<int, Void>
    {
        /// <summary>
        /// Holds the skin that was current before PreEdit, for Undo to put back.
        /// </summary>
        private int _sectorSkinType;

        public SelectSectorSkinCmd(int skinTypeId)
        {
            EventCategory = EventCategory.Shop;
            
            Init("SelectCitySkin", skinTypeId);
        }

        protected override void Validate(UserReadContext user, int skinTypeId)
        {
            // -1 means no skin, so the lookup and ownership checks are skipped.
            if (skinTypeId == -1)
            {
                return;
            }
            var sectorSkinType = StaticData.Current.SectorSkinTypes.SingleOrDefault(st => st.Id == skinTypeId);

            if (sectorSkinType == null)
            {
                throw new ClientLogicException(ErrorCode.CitySkin_AlreadyPurchased, "Скин сектора не найден.");
            }

            if (user.Sector.SkinData == null || 
                !user.Sector.SkinData.PurchasedSkinTypeIds.Contains(skinTypeId))
            {
                throw new ClientLogicException(ErrorCode.CitySkin_AlreadyPurchased, "Ты не купил этот скин.");
            }

        }

        protected override void PreEdit(UserEditContext user, int skinTypeId)
        {
            _sectorSkinType = user.Sector.SkinData.CurrentSkinTypeId;
            // Any negative id is stored as -1, so -1 is the only value kept for no skin.
            user.Sector.SkinData.CurrentSkinTypeId = skinTypeId < 0 ? -1 : skinTypeId;
            user.Sector.OnSkinChanged.Enqueue();
        }

        protected override bool Undo(UserEditContext user, int input)
        {
            user.Sector.SkinData.CurrentSkinTypeId = _sectorSkinType;
            user.Sector.OnSkinChanged.Enqueue();
            return false;
        }
    }
}
