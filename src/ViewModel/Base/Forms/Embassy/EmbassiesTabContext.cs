/*
 * Builds the embassy tab list from clan members and invitations, and rebuilds it when either
 * changes. Every member and every invitation gets a row. Rows are sorted by ClanState value, so
 * invitations come first, then members, then unaccepted members. The count label shows active
 * members against NumberOfAllies.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Clan.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Forms.Embassy
{
    using Model.Base.Common.Localization;

    public class EmbassiesTabContext : RefreshableContext
    {
        public readonly Collection<EmbassiesListItemContext> EmbassiesList = new Collection<EmbassiesListItemContext>();

        public readonly StringProperty ClansCount = new StringProperty();
        public readonly BoolProperty CanInvite = new BoolProperty();

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Clan.InvitationsChanged);
            Subscriber.Enable(user.Clan.MembersChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            EmbassiesList.Set(GetClanMembers(user));
        }

        private IEnumerable<EmbassiesListItemContext> GetClanMembers(UserReadContext user)
        {
            var result = new List<EmbassiesListItemContext>();
            var members = user.Clan.Members;
            var invitations = user.Clan.Invitations;

            var aliveMemberdsCount = 0;
            // Only Active members are counted for the label. For example, three members with one
            // still pending gives 2.
            foreach (var member in members)
            {
                if (member.State == ClanMemberState.Active)
                {
                    aliveMemberdsCount++;
                }
                var item = new EmbassiesListItemContext();
                item.Set(user, member);
                result.Add(item);
            }

            foreach (var member in invitations)
            {
                var item = new EmbassiesListItemContext();
                item.Set(user, member); 
               result.Add(item);
            }

            // List.Sort is not stable, so the order of rows within one state is not guaranteed.
            result.Sort((x, y) => x.State.Value.CompareTo(y.State.Value));
            ClansCount.Set(Localizer.Instance.Localize("forms-formEmbassy_embassyCount", aliveMemberdsCount, user.ConstructionData.NumberOfAllies));
            return result;
        }
    }
}
