using System.Collections.Generic;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;

namespace Assets.Model.Base.Gameplay.Users
{
    public class Buyable
    {
        public BuyableStatus Status;
        public Resources MissingResources;
        public Dictionary<int, int> MissingItems;
        public ICollection<RequiredObject> MissingObjects;

        public UserEvent OnChanged = new UserEvent("Buyable.OnChanged");

        public bool IsLocked
        {
            get
            {
                return Status != BuyableStatus.Available && Status != BuyableStatus.NotEnoughResources && Status != BuyableStatus.ObjectsOfSameGroupInProgress;
            }
        }
    }
}
