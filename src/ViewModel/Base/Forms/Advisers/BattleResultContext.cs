/*
 * Fills a battle report form from one message in the user's mailbox and redraws it whenever the
 * messages change. Refresh finds the message either by the id kept in the state or, when no id is
 * set but a raid location type is, by taking the newest military report of a battle at a raid
 * location of that type. It then writes the found id back into the state, so later refreshes stay
 * on the same message. The report row, both avatars, both troop sides, the taken resources and the
 * rewards all come from that message's battle result. Clicking previous or next on the report row
 * stores the new id, clears the raid type and marks the form dirty, so the next Refresh shows that
 * message.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems;

namespace Assets.ViewModel.Base.Forms.Advisers
{
    /// <summary>
    /// Battle report form: who fought whom, the outcome for the viewer, both sides' troops and
    /// losses, the resources taken and the rewards. The report row beside it steps to the previous
    /// and next military reports.
    /// </summary>
    public class BattleResultContext : FormContext<BattleResultContext.State>
    {
        /// <summary>
        /// Report row showing the message header and the previous/next navigation, whose click is
        /// handled by OnNavigationButtonClick.
        /// </summary>
        public readonly MilitaryReportItemContext Report = new MilitaryReportItemContext();
        public readonly AvatarExtendedContext Attacker = new AvatarExtendedContext();
        public readonly AvatarExtendedContext Defender = new AvatarExtendedContext();
        public readonly TroopsContext FirstSide = new TroopsContext();
        public readonly TroopsContext SecondSide = new TroopsContext();
        public readonly ResourcesContext Resources = new ResourcesContext();
        public readonly Collection<TrophyItemContext> Trophies = new Collection<TrophyItemContext>();
        public readonly StringProperty Title = new StringProperty();
        public readonly BoolProperty IsVictory = new BoolProperty();
        public readonly BoolProperty IsIntelligence = new BoolProperty();
        public readonly BoolProperty HasResources = new BoolProperty();
        public readonly LongProperty Experience = new LongProperty();
        public readonly BoolProperty HasLossesForHospital = new BoolProperty();

        public class State
        {
            /// <summary>
            /// Id of the shown message; zero means none was chosen, and then FindMessage may fall
            /// back on RaidLocationType.
            /// </summary>
            public long MessageId;

            /// <summary>
            /// When set and no message id is given, the newest report of a battle at a raid
            /// location of this type is shown.
            /// </summary>
            public RaidLocationTypeId? RaidLocationType;

            public State()
            {
            }

            public State(RaidLocationTypeId raidLocationType)
            {
                RaidLocationType = raidLocationType;
            }
        }

        protected override void Initialize(UserReadContext user)
        {
            // The handler is hooked once in Initialize rather than in Refresh, so repeated
            // refreshes never add a second handler.
            Report.NavigationButtonClick += OnNavigationButtonClick;
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            CheckEmptyState();
            var message = FindMessage(user);
            // When the message is gone or carries no battle result, nothing below runs and the
            // form keeps what it showed before.
            if (message == null || message.Body == null || message.Body.BattleResult == null)
                return;

            // Storing the found id pins the report: with a non-zero id, later refreshes look it up
            // directly instead of picking the newest raid report again, which could change once a
            // newer report arrives.
            CurrentState.MessageId = message.Header.Id;
            var br = message.Body.BattleResult;

            Report.Set(user, message);
            Report.SetNavigation(user);

            // The title depends only on the won flag: won gives the Victory title, anything else
            // the Defeat title.
            var won = AdvisersReportHelper.GetWonState(message);
            IsVictory.Set(won);
            Title.Set(AdvisersReportHelper.GetBattleResultTypeTitle(won ? MilitaryReportItemContext.Result.Victory : MilitaryReportItemContext.Result.Defeat));

            SetAvatar(Attacker, AdvisersReportHelper.GetAttackerNotes(user, message));
            SetAvatar(Defender, AdvisersReportHelper.GetDefenderNotes(user, message));

            IsIntelligence.Set(AdvisersReportHelper.IsIntelligence(br));
            FirstSide.SetBattleResultFirstSide(user, br, message.Header.Id);
            // When the battle has an intelligence result, the second side shows the scouted troops
            // for the sector's user id; otherwise it shows the ordinary second side.
            if (br.IntelligenceResult != null)
                SecondSide.SetIntelligenceBattleResult(user, br, br.SectorUserId, false);
            else
                SecondSide.SetBattleResultSecondSide(user, br);
            // Only the first side's losses decide whether the hospital hint is shown.
            HasLossesForHospital.Set(FirstSide.HasLossesForHospital);

            // A robbery takes priority over a raid: for a robbery the really robbed resources are
            // used when present, else the robbery's resources; for a raid the resources taken;
            // with neither, nothing.
            var taken = br.RobberyResult != null ? br.RobberyResult.ReallyRobbedResources ?? br.RobberyResult.Resources
                : br.RaidResult != null ? br.RaidResult.ResourcesTaken
                : null;
            // Resources count as present only when the regular total plus gold is above zero: 0
            // regular and 5 gold gives true, an all-zero bundle gives false. When taken is null,
            // Resources is not set at all.
            HasResources.Set(taken != null && taken.GetRegularTotal() + taken.GoldMoney > 0);
            if (taken != null)
                Resources.Set(taken);

            Experience.Set(br.Experience);
            Trophies.Set(TrophyItemContext.GetTrophiesContextsFromQuestBonuses(br.QuestBonusByPrototypeId));
        }

        private Message FindMessage(UserReadContext user)
        {
            var messages = user.Messages.Messages;
            // A non-zero id always wins over the raid type, and the id lookup is also the path
            // taken when no raid type is given.
            if (CurrentState.MessageId != 0 || !CurrentState.RaidLocationType.HasValue)
                return messages.FirstOrDefault(m => m.Header.Id == CurrentState.MessageId);

            var raidType = CurrentState.RaidLocationType.Value;
            // Keeps only military reports of battles at raid locations. A report stays when its
            // sector matches a known raid location of the wanted type, or when no known raid
            // location has that sector id. The newest by body time wins, and the result is null
            // when nothing is left.
            return MailHelper.GetMilitaryReports(user, MailHelper.MilitaryReportsTypes.All)
                .Where(m => m.Body != null && AdvisersReportHelper.IsRaidLocation(m.Body.BattleResult))
                .Where(m =>
                {
                    var raid = user.Raids.Locations.FirstOrDefault(r => r.Id == m.Body.BattleResult.SectorUserId);
                    return raid == null || raid.TypeId == raidType;
                })
                .OrderByDescending(m => m.Body.Time)
                .FirstOrDefault();
        }

        private static void SetAvatar(AvatarExtendedContext avatar, AdvisersReportHelper.Notes notes)
        {
            // Order matters: a shadow side hides everything else, then user, location, raid
            // location and mine notes are tried in turn, and SetMorgana is the fallback when none
            // is present.
            if (notes.IsShadow)
                avatar.SetShadow();
            else if (notes.UserNote != null)
                avatar.Set(notes.UserNote);
            else if (notes.LocationNote != null)
                avatar.Set(notes.LocationNote);
            else if (notes.RaidLocation != null)
                avatar.Set(notes.RaidLocation);
            else if (notes.MineInfo != null)
                avatar.Set(notes.MineInfo);
            else
                avatar.SetMorgana();
        }

        private void OnNavigationButtonClick(long messageId, bool showReport)
        {
            // Clearing the raid type together with the new id makes FindMessage look up only by id
            // from now on.
            CurrentState.MessageId = messageId;
            CurrentState.RaidLocationType = null;
            MarkAsDirty();
        }
    }
}
