/*
 * Runtime state of a building object: a broken flag, local resource storage and the last
 * collection time. Update copies all three from another instance, and CalcHash mixes them into one
 * int.
 */
using System;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    public class BuildingObjInfo : IUpdatable<BuildingObjInfo>
    {
        /// <summary>Нет ли блокировки (сломано).</summary>
        [JsonAttribute("b")]
        public bool Broken;

        /// <summary>Локальный склад ресурсов.</summary>
        [JsonAttribute("s")]
        public Resources LocalStorage;

        /// <summary>Последний раз собирались.</summary>
        [JsonAttribute("c")]
        public DateTime? LastTimeCollected;

        public void Update(UserEditContext user, BuildingObjInfo other)
        {
            Broken = other.Broken;
            LocalStorage = other.LocalStorage;
            LastTimeCollected = other.LastTimeCollected;
        }

        public int CalcHash()
        {
            var hash = Broken.GetHashCode();
            // LocalStorage may be null and then contributes 0. LastTimeCollected is nullable, and
            // its hash is 0 when it has no value.
            hash = hash * 397 ^ (LocalStorage != null ? LocalStorage.GetHashCode() : 0);
            hash = hash * 397 ^ LastTimeCollected.GetHashCode();
            return hash;
        }
    }
}
