/*
 * One owned or active item instance: a type id, a count that defaults to 1, a level, and optional
 * activation and finish times. Type is looked up in static data on first read and cached, and the
 * setter can preset it. Clone is a shallow memberwise copy, so the clone shares the cached type.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.Model.Base.Gameplay.Items.Data
{
    public class ItemObject
    {
        [JsonAttribute("c")]
        public int Count = 1;
        [JsonAttribute("i")]
        public int Id;
        [JsonAttribute(".l")]
        public int Level;
        [JsonAttribute(".a")]
        public DateTime? ActivatedAt;
        [JsonAttribute(".f")]
        public DateTime? FinishesAt;

        public ItemObject()
        {
        }

        public ItemObject(int typeId, int count = 1)
        {
            Id = typeId;
            Count = count;
        }

        [JsonSkip]
        private ItemType _type;
        [JsonSkip]
        public ItemType Type
        {
            get { return _type ?? (_type = StaticData.Current.ItemsData.GetItemType(Id)); }
            set { _type = value; }
        }

        public ItemObject Clone()
        {
            return (ItemObject) MemberwiseClone();
        }

        /// <summary>
        /// Mixes Id, Count and both timestamps with the multiplier 397 inside unchecked, so any
        /// overflow wraps around instead of throwing. Level is not part of the hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = Id;
                result = (result * 397) ^ Count;
                result = (result * 397) ^ ActivatedAt.GetHashCode();
                result = (result * 397) ^ FinishesAt.GetHashCode();
                return result;
            }
        }
    }
}
