/*
 * Builds the three lists on the clan recommendations screen: received invitations, academies and
 * clans. Initialize asks the server once for alliances matching the user's level, with IsLoading
 * true while the request runs, and sorts each cached result into Academies or Clans by its filter.
 * Refresh runs again on every alliance or invitation change. It rebuilds Invitations from the
 * user's current invitations and sends one visit command per invitation to fill in rating place
 * and territory when each reply arrives.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy.EmbassyItems;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Gameplay.Alliances.Notes;

namespace Assets.ViewModel.Base.Forms.Clans.Recommendations
{
    public class ClansRecommendationsContext : RefreshableContext
    {
        /// <summary>
        /// The cap checked before each add to Academies and Clans, compared against the current
        /// count.
        /// </summary>
        private const int MaxPositions = 10;

        public readonly Collection<ClanUserInvitationContext> Invitations = new Collection<ClanUserInvitationContext>();
        public readonly Collection<ClanUserInvitationContext> Academies = new Collection<ClanUserInvitationContext>();
        public readonly Collection<ClanUserInvitationContext> Clans = new Collection<ClanUserInvitationContext>();

        public readonly BoolProperty IsLoading = new BoolProperty();

        public ClansRecommendationsContext()
        {
        }

        protected override void Initialize(UserReadContext user)
        {
            if (user.Alliance == null)
                return;

            // The user's level from the cached user note is passed to the search command.
            UserNote userNote = AppModel.UserNotes[user.Id];

            List<AllianceSearchItem> recommendedList = new List<AllianceSearchItem>();

            new FindAppropriateAlliancesCmd(userNote.Level, null, 0, 20)
                .IfStarting(cmd =>
                    {
                        IsLoading.Set(true);
                    })
                .IfOk(cmd =>
                    {
                        FindAppropriateAlliancesCmd appropriateAlliancesCmd = (FindAppropriateAlliancesCmd) cmd;

                        // A reply without a body leaves both lists unchanged.
                        if (appropriateAlliancesCmd.Response.Dto == null)
                            return;

                        foreach (AllianceSearchItem recommendation in appropriateAlliancesCmd.Response.Dto.AllianceSearchItems)
                        {
                            recommendedList.Add(recommendation);
                        }

                        foreach (var recommendation in recommendedList)
                        {
                            AllianceNote alliance = AppModel.AllianceNotes[recommendation.AllianceId];

                            // Results whose alliance is not cached are skipped, because the row
                            // reads its fields from that note.
                            if (alliance != null)
                            {
                                ClanUserInvitationContext invitationItem = new ClanUserInvitationContext();
                                invitationItem.Set(recommendation);
                                // RatingPosition starts at zero, so position 0 is shown as place
                                // 1.
                                invitationItem.ClanRatingPlace.Set(recommendation.RatingPosition + 1);
                                invitationItem.ControlledArea.Set(AllianceInfoHelper.GetAllianceOccupiedTerritoryString(recommendation.RatingValue));

                                // Academy results also need the cached alliance to have its
                                // academy enabled. An academy result that fails this check is not
                                // added to Clans either, because the else branch requires the
                                // Alliances filter.
                                if (recommendation.Filter == AllianceSearchItemFilter.Academies && alliance.AcademyData != null && alliance.AcademyData.AcademyEnabled &&
                                    Academies.Count <= MaxPositions)
                                {
                                    Academies.Add(invitationItem);
                                }
                                else if (recommendation.Filter == AllianceSearchItemFilter.Alliances && Clans.Count <= MaxPositions)
                                {
                                    Clans.Add(invitationItem);
                                }
                            }
                        }
                    })
                .IfFinished(cmd =>
                    {
                        IsLoading.Set(false);
                    })
                
                .Execute();
        }

        protected override void Subscribe(UserReadContext user)
        {
            if (user.Alliance == null)
                return;

            // Both events trigger Refresh, so the invitation list follows accepts and declines.
            Subscriber.Enable(user.Alliance.OnChanged);
            Subscriber.Enable(user.Alliance.OnInvitationsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            if (user.Alliance == null)
                return;

            // Clearing first means each Refresh rebuilds the list instead of appending to it.
            Invitations.Set(new List<ClanUserInvitationContext>());

            // ToList iterates over a snapshot, not the user's live invitation collection.
            foreach (var invite in user.Alliance.UserAllainceInvitations.ToList())
            {
                ClanUserInvitationContext invitationItem = new ClanUserInvitationContext();
                invitationItem.Set(invite.AllianceId, ClanUserInvitationContext.RecommendationState.Invite);
                
                Invitations.Add(invitationItem);
                
                // Rating and territory are not part of the invitation, so each row sends its own
                // visit command and is updated when the reply arrives. Until then it shows place 0
                // from SetImpl.
                new AllianceVisitCmd(invite.AllianceId)
                .IfOk(cmd =>
                    {
                        AllianceVisitCmd appropriateAlliancesCmd = (AllianceVisitCmd)cmd;

                        invitationItem.ClanRatingPlace.Set(appropriateAlliancesCmd.Dto.RatingLevelPos + 1);
                        invitationItem.ControlledArea.Set(AllianceInfoHelper.GetAllianceOccupiedTerritoryString(appropriateAlliancesCmd.Dto.RatingValue));
                    })
                .Execute();
                
            }
        }
    }
}
