/*
 * Builds the list of troop entries for a troops-review wall message. Leaders and deputies get one
 * entry per user who shared troops, plus an "all units" entry with summed counts and power. Any
 * other member gets only their own entry, or an empty list if they shared nothing. Refresh clears
 * the list before anything else, so every early exit leaves it empty rather than showing another
 * message's troops.
 */
using System.Linq;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.CommandCenter.TroopsInSector;

namespace Assets.ViewModel.Base.Forms.Clans.ClanBoard
{
    public class TroopsReviewContext : GlobalEventsContextBase
    {
        public readonly Collection<TroopInSectorItemContext> UnitsList = new Collection<TroopInSectorItemContext>();
        public readonly BoolProperty IsAllianceLeadershipMember = new BoolProperty();

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            base.Refresh(user);
            UnitsList.Set(null);
            
            // Only the Leader and Deputy ranks count as leadership; that flag picks which list is
            // built.
            IsAllianceLeadershipMember.Set(user.Alliance.CurrentMember.RankId == AllianceMemberRankId.Leader || user.Alliance.CurrentMember.RankId == AllianceMemberRankId.Deputy);

            var message = user.Alliance.Wall.GetMessage(CurrentState.MessageId);
            if (message == null)
                return;

            var troopsSharingInfos = message.State.SharedTroopsData;
            if (troopsSharingInfos == null || !Model.Base.AotFixes.AotAny(troopsSharingInfos))
                return;

            // OrderBy on a bool puts false before true and keeps the input order otherwise, so the
            // current user's entry is passed last. The stack in GetSentRequestsList then reverses
            // it: for sharers A, Me, B the input is A, B, Me and the list shows All, Me, B, A.
            UnitsList.Set(IsAllianceLeadershipMember.Value ? GetSentRequestsList(user, troopsSharingInfos.OrderBy(i => i.UserId == Model.Base.AppModel.UserId)) : GetYourReport(user, troopsSharingInfos));
        }

        public override void OnBackClick()
        {
            // An open popup takes the back click for itself; only with none open does the form go
            // back.
            if (AppViewModel.CloseOpenedPopupOnBackClick())
                return;

            AppViewModel.Forms.OpenPreviousToType(FormType.ClanForm);
        }

        protected override WallMessageTypeId MessageTypeId { get { return WallMessageTypeId.TroopsReview; } }
        protected override FormType FormType { get { return FormType.TroopsReviewForm; } }

        private System.Collections.Generic.IEnumerable<TroopInSectorItemContext> GetYourReport(Model.Base.Gameplay.UserReadContext user, System.Collections.Generic.IEnumerable<TroopsSharingInfo> allCategories)
        {
            // Only the entry whose UserId equals this user's id is used; if there is none, the
            // list is set to null.
            var troopsSharingInfo = allCategories.FirstOrDefault(category => category.UserId == user.Id);
            if (troopsSharingInfo == null)
                return null;

            var parameters = new TroopInSectorItemContext.Params
            {
                OwnerId = troopsSharingInfo.UserId,
                TroopsPower = user.EntityEffects.CalculateTroopsPower(troopsSharingInfo.Troops, troopsSharingInfo.UserId),
                GeneralTroopsAmount = user.Units.GetTroopsAmount(troopsSharingInfo.Troops.CountByType),
                FilterCategories = TroopsFilterCategories.TroopsReviewUserUnits,
                IsUnclickable = false,
                MessageId = CurrentState.MessageId
            };

            // A one-element array, since a member sees only their own report.
            return new[]
            {
                ContextUtils.Make<TroopInSectorItemContext, TroopInSectorItemContext.Params>(user, parameters)
            };
        }

        private System.Collections.Generic.IEnumerable<TroopInSectorItemContext> GetSentRequestsList(Model.Base.Gameplay.UserReadContext user, System.Collections.Generic.IEnumerable<TroopsSharingInfo> allCategories)
        {
            int allUnitsCount = 0;
            // Every kind starts at zero so the += below works on keys that already exist.
            var allUnitsPower = new System.Collections.Generic.Dictionary<TroopsKindId, long>
            {
                {TroopsKindId.Attacking, 0},
                {TroopsKindId.Defensive, 0},
                {TroopsKindId.Recon, 0}
            };

            // A stack, so items come out in reverse of the order they were pushed, and the last
            // one pushed (the "all units" entry) comes first.
            var allCategoriesList = new System.Collections.Generic.Stack<TroopInSectorItemContext>();

            foreach (var troopsSharingInfo in allCategories)
            {
                // Each per-type count is cast to int and added; an empty count map adds 0.
                allUnitsCount += troopsSharingInfo.Troops.CountByType.Count == 0 ? 0 : troopsSharingInfo.Troops.CountByType.Sum(l => (int)l.Value);
                var userTroopsPower = user.EntityEffects.CalculateTroopsPower(troopsSharingInfo.Troops, troopsSharingInfo.UserId);
                
                allUnitsPower[TroopsKindId.Attacking] += userTroopsPower[TroopsKindId.Attacking];
                allUnitsPower[TroopsKindId.Defensive] += userTroopsPower[TroopsKindId.Defensive];
                allUnitsPower[TroopsKindId.Recon] += userTroopsPower[TroopsKindId.Recon];

                // Each user's item uses their own power, computed once and also added to the
                // totals above.
                var parameters = new TroopInSectorItemContext.Params
                {
                    OwnerId = troopsSharingInfo.UserId,
                    TroopsPower = userTroopsPower,
                    GeneralTroopsAmount = user.Units.GetTroopsAmount(troopsSharingInfo.Troops.CountByType),
                    FilterCategories = TroopsFilterCategories.TroopsReviewUserUnits,
                    IsUnclickable = false,
                    MessageId = CurrentState.MessageId
                };

                allCategoriesList.Push(ContextUtils.Make<TroopInSectorItemContext, TroopInSectorItemContext.Params>(user, parameters));
            }

            // The combined entry has no owner and uses a title key instead, and it carries the
            // totals summed over all sharers.
            var allUnits = new TroopInSectorItemContext.Params
            {
                OwnerId = null,
                GeneralTroopsAmount = allUnitsCount,
                GeneralTitle = "forms_troopsReviewForm_AllUnitdItemTitle",
                TroopsPower = allUnitsPower,
                FilterCategories = TroopsFilterCategories.TroopsReviewAllUnits,
                IsUnclickable = false,
                MessageId = CurrentState.MessageId
            };

            var allUnitsContext = ContextUtils.Make< TroopInSectorItemContext, TroopInSectorItemContext.Params>(user, allUnits);
            // Pushed last so it is enumerated first.
            allCategoriesList.Push(allUnitsContext);

            return allCategoriesList;
        }
    }
}
