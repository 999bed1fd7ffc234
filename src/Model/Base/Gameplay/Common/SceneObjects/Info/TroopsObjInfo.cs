/*
 * Troop state on a scene object is only a unit count, which Update copies from another instance
 * and CalcHash hashes.
 */
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    /// <summary>Юнит.</summary>
    public class TroopsObjInfo : IUpdatable<TroopsObjInfo>
    {
        /// <summary>
        /// Количество юнитов.
        /// </summary>
        [JsonAttribute("c")]
        public long Count;

        public void Update(UserEditContext user, TroopsObjInfo other)
        {
            Count = other.Count;
        }

        public int CalcHash()
        {
            return Count.GetHashCode();
        }
    }
}
