/*
 * Clan member states; Active and Normal share the value 0.
 */
namespace Assets.Model.Base.Gameplay.Clan.Data
{
    public enum ClanMemberState
    {
        Normal = 0,
        Invited = 1,
        Active = Normal
    }
}
