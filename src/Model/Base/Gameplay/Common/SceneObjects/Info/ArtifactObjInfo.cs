/*
 * Artifact state on a scene object: its storage, lifetime in days and issue time. Update copies
 * all three from another instance, and CalcHash folds them into one int.
 */
using System;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    public class ArtifactObjInfo : IUpdatable<ArtifactObjInfo>
    {
        [JsonAttribute("s")]
        public ArtifactStorageId StorageId;
        [JsonAttribute("d")] 
        public int DaysToLive;
        [JsonAttribute("c")]
        public DateTime Issued;

        public void Update(UserEditContext user, ArtifactObjInfo other)
        {
            StorageId = other.StorageId;
            DaysToLive = other.DaysToLive;
            Issued = other.Issued;
        }

        public int CalcHash()
        {
            // Each field is mixed in by multiply-then-XOR, so a change in any of the three usually
            // changes the hash.
            int result = StorageId.GetHashCode() * 397 ^ Issued.GetHashCode();
            result = result * 397 ^ DaysToLive;
            return result;
        }
    }
}
