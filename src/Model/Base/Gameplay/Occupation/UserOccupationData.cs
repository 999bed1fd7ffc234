/*
 * JSON-mapped occupation state: a list of occupation records plus the user's own record. Update
 * replaces both fields with those of another instance. CalcHash mixes only user ids, so changes to
 * times, coefficients, resource type or state leave the hash unchanged.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Occupation
{
    public class UserOccupationData : IUpdatable<UserOccupationData>
    {
        [Json.Json("u")]
        public List<UserOccupationInfo> UserOccupationInfos;
        [Json.Json("o")]
        public UserOccupationInfo OwnOccupationInfo;


        #region Implementation of IUpdatable<UserOccupationData>

        public void Update(UserEditContext user, UserOccupationData other)
        {
            UserOccupationInfos = other.UserOccupationInfos;
            OwnOccupationInfo = other.OwnOccupationInfo;
        }

        /// <summary>
        /// Each part is combined as hash * 397 ^ part, and a null list or null own record
        /// contributes 0.
        /// </summary>
        public int CalcHash()
        {
            var hash = 0;
            hash = hash * 397 ^ (UserOccupationInfos != null
                                     ? UserOccupationInfos.CalcHash(i => i.UserId.GetHashCode())
                                     : 0);
            hash = hash * 397 ^ (OwnOccupationInfo != null ? OwnOccupationInfo.UserId.GetHashCode() : 0);
            return hash;
        }

        #endregion
    }

    /// <summary>
    /// One occupation record, mapped from JSON with single-letter keys.
    /// </summary>
    public class UserOccupationInfo
    {

        [Json.Json("i")]
        public long UserId;
        [Json.Json("o")]
        public DateTime OccupationStartTime;
        [Json.Json("f")]
        public double CollectionCoeff;
        [Json.Json("c")]
        public DateTime? LastCollectionTime;
        [Json.Json("r")]
        public ResourceTypeId ResourceTypeId;
        [Json.Json("s")]
        public OccupationState State;
    }
}
