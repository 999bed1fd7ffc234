using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;

namespace Assets.Model.Base.Gameplay.Users.Data
{
    public class Buyable
    {
        /// <summary>
        /// Only buyable, short of resources, or at the per-purchase object limit count as unlocked;
        /// every other status locks the item.
        /// </summary>
        public bool IsLocked
        {
            get { return Status != BuyableStatus.CanBeBought && Status != BuyableStatus.NotEnoughResources && Status != BuyableStatus.ObjectBuyAtOneTimeLimitReached; }
        }
        public System.DateTime NormalizationTime;
        public bool IsInstant;
        public BuyableStatus Status;
        public Resources MissingResources;

        public ICollection<RequiredObject> MissingObjects;
                
        public Dictionary<int, int> MissingItems;
    }
}
