/*
 * Answers whether a member rank may perform an action, from per-rank bit masks. The masks come
 * from the alliance's own data when it has them, and from the static defaults otherwise. The
 * writable subclass replaces the alliance's map. InitImpl must bind GameData before any other
 * call.
 */
namespace Assets.Model.Base.Gameplay.Alliances
{
    using System.Collections.Generic;

    using Assets.Model.Base.Gameplay.Alliances.Data;
    using Assets.Model.Base.Gameplay.Static;

    public abstract class AlliancePermissionWrapperReadOnly : IAllianceWrapper
    {
        protected AllianceGameData GameData;

        void IAllianceWrapper.InitImpl(UserAllianceData userAlliance, Alliance alliance)
        {
            // Must run before HasPermission or SetPermissions, which both read GameData.
            GameData = alliance.GameData.MustBeUpdatable();
        }

        public bool HasPermission(AllianceMemberRankId rank, AlliancePermissionType actionType)
        {
            // Leader passes every check without looking at any map.
            if (rank == AllianceMemberRankId.Leader)
            {
                return true;
            }

            // The alliance's map replaces the default as a whole: if it exists but lacks the rank,
            // the result is false and the default isn't consulted.
            var rankToPermission = GameData.PermissionData != null && GameData.PermissionData.PermissionByRank != null
                ? GameData.PermissionData.PermissionByRank : StaticData.Current.AllianceData.PermissionByRank;

            if (rankToPermission == null || !rankToPermission.ContainsKey((int)rank))
            {
                return false;
            }

            // Permissions are bit flags. A stored 5 (bits 1 and 4) checked against a flag of 4
            // gives 5 & 4 = 4, so true; checked against 2 it gives 0, so false.
            var permissions = (AlliancePermissionType)rankToPermission[(int)rank];
            return (permissions & actionType) != 0;
        }
    }

    public class AlliancePermissionWrapper : AlliancePermissionWrapperReadOnly
    {
        public void SetPermissions(Dictionary<int, int> permissions)
        {
            // A null map is ignored rather than clearing the stored one.
            if (permissions == null)
            {
                return;
            }

            if (GameData.PermissionData == null)
            {
                GameData.PermissionData = new AlliancePermissionData();
            }

            // Stores the caller's dictionary itself, so later edits to that dictionary change the
            // permissions too.
            GameData.PermissionData.PermissionByRank = permissions;
        }
    }
}
