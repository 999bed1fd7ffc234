/*
 * A user's progress on one achievement type: level, read and prize flags, and prize amounts, read
 * from compact JSON keys. Update overwrites the state from a newer copy of the same entry.
 * CalcHash folds that state into one int, so two copies can be compared by hash.
 */
namespace Assets.Model.Base.Gameplay.Achievements
{
    using Assets.Model.Base.Gameplay.Common;
    using Assets.Model.Base.Network.GameServer;

    using Json;

    public class Achievement : IUpdatable<Achievement>
    {
        [JsonAttribute("i")]
        public AchievementTypeId TypeId;

        [JsonAttribute("l")]
        public int Level;

        [JsonAttribute("r")]
        public bool IsRead;

        [JsonAttribute("a")]
        public bool IsPrizeAvailable;

        [JsonAttribute("p")]
        public double GoldMoneyPrize;

        [JsonAttribute("t")]
        public Troops.Troops Troops;

        [JsonAttribute("e")]
        public int SkillPoints;

        [JsonAttribute("s")]
        public Resources Resources;




        /// <summary>
        /// Copies every field except TypeId, which identifies the entry and is kept; Resources and
        /// Troops are taken by reference.
        /// </summary>
        public void Update(UserEditContext user, Achievement other)
        {
            Level = other.Level;
            IsRead = other.IsRead;
            IsPrizeAvailable = other.IsPrizeAvailable;
            GoldMoneyPrize = other.GoldMoneyPrize;
            SkillPoints = other.SkillPoints;
            Resources = other.Resources;
            Troops = other.Troops;
        }

        public int CalcHash()
        {
            // Each step multiplies by 397 and then XORs in the next field (* binds tighter than
            // ^), wrapping on overflow. For example, TypeId 2 and Level 3 give 2*397=794 and then
            // 794^3=793. Null references contribute 0.
            var hash = (int)TypeId;
            hash = hash * 397 ^ Level;
            hash = hash * 397 ^ SkillPoints;
            hash = hash * 397 ^ IsRead.GetHashCode();
            hash = hash * 397 ^ IsPrizeAvailable.GetHashCode();
            hash = hash * 397 ^ GoldMoneyPrize.GetHashCode();
            hash = hash * 397 ^ (Resources != null ? Resources.GetHashCode() : 0);
            hash = hash * 397 ^ (Troops != null ? Troops.GetHashCode() : 0);
            return hash;
        }
    }
}
