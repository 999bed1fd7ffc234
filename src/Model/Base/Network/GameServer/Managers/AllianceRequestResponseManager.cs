using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Network.GameServer.Managers
{
    public class AllianceRequestResponseManager
    {
        public void InitRequestDto(AllianceRequestDto dto)
        {
            using (var user = AppModel.ReadUser())
            {
                dto.AllianceId = user.Alliance.Id;
                dto.KnownAllianceRevision = user.Alliance.Revision;
            }
        }

        public bool ProcessResponseDto(AllianceResponseDto dto)
        {
            if (!AppModel.IsActive)
                return true;

            if (dto == null)
                return true;

            using (var user = AppModel.EditUser())
            {
                if (!user.Alliance.UserInAlliance)
                    return true;

                if (dto.AllianceGameData == null)
                    return false;

                if (dto.Name != null)
                    user.Alliance.Name = dto.Name;

                user.UpdateOnFullAllianceRefresh(dto);
                user.Alliance.LoadNotes();

                UpdateMembersTroopsStats(user, dto);
                UpdateTowersTroopsStats(user, dto);

                return true;
            }
        }

        private void UpdateMembersTroopsStats(UserEditContext user, AllianceResponseDto dto)
        {
            if(dto.UserTroopsStats == null)
                return;

            foreach (var member in user.Alliance.Membership.Members)
            {
                AllianceUserTroopsStats stats;
                if (dto.UserTroopsStats.TryGetValue(member.UserId, out stats))
                {
                    member.UserTroopsStats = stats;
                }

                if (dto.UserTroopsStatsLastWeek != null && dto.UserTroopsStatsLastWeek.TryGetValue(member.UserId, out stats))
                {
                    member.UserTroopsStatsLastWeek = stats;
                }
            }
        }

        private void UpdateTowersTroopsStats(UserEditContext user, AllianceResponseDto dto)
        {
            if (dto.TowerUnitsStats == null)
                return;

            user.Alliance.Towers.TowerUserTroopsStats = dto.TowerUnitsStats;
        }
    }
}
