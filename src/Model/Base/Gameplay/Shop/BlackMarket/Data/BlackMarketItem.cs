/*
 * JSON data shapes for the black market. The catalog types map each field to a one-letter key and
 * hold no logic. BlackMarketItem carries a price, name, icon and optional lifetime plus one
 * payload field for each kind of effect, typed from ResourceData.cs. UserBlackMarketItem is a
 * per-user record that implements IUpdatable: Update overwrites it from another copy, and CalcHash
 * folds its four fields into one int.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Data
{
    /// <summary>
    /// Keys are unique only within a class, so "p" is Price here but IsBought in
    /// UserBlackMarketItem.
    /// </summary>
    public class BlackMarketItem
    {
        [JsonAttribute("i")]
        public int Id;             

        [JsonAttribute("p")]
        public Resources Price;

        [JsonAttribute("l")]
        public LocalizedText Name;

        [JsonAttribute("u")]
        public string IconUrl;

        /// <summary>
        /// Nullable, so an item with no lifetime holds null instead of a zero span.
        /// </summary>
        [JsonAttribute("h")]
        public TimeSpan? LifeTime;

        [JsonAttribute("r")]
        public ResourceData ResourcesData;

        [JsonAttribute("n")]
        public ResourceBoostData ResourcesBoostData;

        [JsonAttribute("b")]
        public BoostData BoostData;

        [JsonAttribute("c")]
        public ChestData ChestData;

        [JsonAttribute("g")]
        public GemRemovalData GemRemovalData;

        [JsonAttribute("a")]
        public VipActivatorData VipActivatorData;

        [JsonAttribute("v")]
        public VipPointsData VipPointsData;

        [JsonAttribute("s")]
        public UpdateSectorData UpdateSectorData;

        [JsonAttribute("d")]
        public DiscardSkillsData DiscardSkillsData;

        [JsonAttribute("o")]
        public AdditionalRobberyData AdditionalRobberyData;

        [JsonAttribute("t")]
        public SlotActivatorData SlotActivatorData;

        [JsonAttribute("q")]
        public ConstructionPointsData ConstructionPointsData;

[JsonAttribute("f")]
        public StaticBonusPackData StaticBonusPackData;
    }

    public class BlackMarketTroopsType
    {
        [JsonAttribute("t")]
        public TroopsTypeId TroopsTypeId;

        [JsonAttribute("m")]
        public long MinCount;

        [JsonAttribute("c")]
        public long MaxCount;

        [JsonAttribute("p")]
        public Resources Price;

        [JsonAttribute("o")]
        public Resources OriginalPrice;
    }

    public class ExtraFavoriteUsersBoostType
    {
        [JsonAttribute("i")]
        public ExtraFavoriteUsersBoostTypeId TypeId;

        [JsonAttribute("r")]
        public Resources Price;

        [JsonAttribute("b")]
        public int BoostValue;
    }

    // вещь на барахолке. Элемент коллекции
    public class UserBlackMarketItem : IUpdatable<UserBlackMarketItem>
    {
        [JsonAttribute("d")]
        public long Id;

        [JsonAttribute("i")]
        public BlackMarketItemId TypeId;

        // Дата добавления
        [JsonAttribute("t")]
        public DateTime? TimeAdded; // по серверу, UTC 0

        [JsonAttribute("p")]
        public bool IsBought;

        /// <summary>
        /// The int type id is cast straight to the enum, so an id with no named member is still
        /// stored.
        /// </summary>
        public UserBlackMarketItem(long id, int typeId, bool isBought)
        {
            Id = id;
            TypeId = (BlackMarketItemId)typeId;
            // Uses server time when the app model is active; otherwise it falls back to the
            // device's UTC clock.
            TimeAdded = AppModel.IsActive ? AppModel.ServerTime.UtcNow : DateTime.UtcNow;
            IsBought = isBought;
        }

        public void Update(UserEditContext user, UserBlackMarketItem other)
        {
            // Every field is replaced, Id included, so after Update this item mirrors other
            // entirely.
            Id = other.Id;
            TypeId = other.TypeId;
            TimeAdded = other.TimeAdded;
            IsBought = other.IsBought;
        }

        public int CalcHash()
        {
            // unchecked lets the multiplications wrap around instead of throwing if overflow
            // checking is on.
            unchecked
            {
                int hash = Id.GetHashCode();
                // Each step multiplies by 397 and XORs in the next field; with Id 1 the hash
                // starts at 1, becomes 397, then 397 XOR the type's hash.
                hash = (hash * 397) ^ TypeId.GetHashCode();
                hash = (hash * 397) ^ IsBought.GetHashCode();
                // A missing TimeAdded adds 0, so a null time and a time whose hash is 0 give the
                // same result.
                hash = (hash * 397) ^ (TimeAdded.HasValue ? TimeAdded.GetHashCode() : 0);
                return hash;
            }
        }
    }
}
