/*
 * Turns a military message into an adviser list item. It also serves the battle result form, where
 * it adds stepping to neighbouring reports. Set, with or without a user read context from the
 * caller, fills the base fields. It then picks an ActionType, a positive flag, an avatar or
 * monster picture and a battle state, and records any client action and whether the report is a
 * monster battle. ShowDetails uses those fields to run the client action or to open the battle or
 * monster report form. SetNavigation must run before the previous and next clicks, because it
 * fills the neighbour list they read, and it makes Delete return to the previous form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Messages.Commands;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems
{
    public class MilitaryReportItemContext : BaseReportContext, IFakeableContext, ISettableContext2<Message>
    {
        /// <summary>
        /// These values are stored in ReportType as ints. The random value in SetFake covers 0 to
        /// 5, one per member.
        /// </summary>
        public enum ActionType
        {
            Robbery,
            Intelligence,
            Reinforcement,
            Occupation,
            MissileStrike,
            MonsterAttack
        }

        public enum Result
        {
            Victory,
            Defeat
        }

        /// <summary>
        /// None is every report without a battle, such as arrived reinforcements.
        /// </summary>
        public enum States
        {
            Victory,
            Defeat,
            None
        }

        public readonly BoolProperty IsPositive = new BoolProperty();
        public readonly AvatarExtendedContext AvatarContext = new AvatarExtendedContext();
        public readonly BoolProperty IsMonster = new BoolProperty();
        public readonly StringProperty MonsterUrl = new StringProperty();
        public readonly IntProperty MonsterLevel = new IntProperty();

        public readonly BoolProperty ShowPreviousReport = new BoolProperty();
        public readonly BoolProperty ShowNextReport = new BoolProperty();
        public readonly BoolProperty ShowLabel = new BoolProperty();
        /// <summary>
        /// Starts true. Only SetNavigation turns it off.
        /// </summary>
        public readonly BoolProperty ShowResultDetails = new BoolProperty(true);
        public readonly IntProperty State = new IntProperty();
        public readonly StringProperty Description = new StringProperty(string.Empty);
        public readonly BoolProperty ReportWithArtifact = new BoolProperty();

        /// <summary>
        /// Holds two ids after SetNavigation. Index 0 is the report after the current one in the
        /// military list and index 1 the one before it, with -1 where there is none.
        /// </summary>
        private readonly List<long> _nearestReports = new List<long>();
        /// <summary>
        /// Set only by SetNavigation and never cleared. It makes Delete go back to the previous
        /// form.
        /// </summary>
        private bool _isBattleResultForm;
        /// <summary>
        /// Id of the report this item showed before its last step to a neighbour, compared against
        /// a neighbour id to compute showReport.
        /// </summary>
        private long _previouslyOpened;
        private ClientAction _clientAction;
        private bool _isMonsterBattleReport;

        /// <summary>
        /// Raised with the neighbour's id and whether it was the report opened just before. A click
        /// without a subscriber does nothing.
        /// </summary>
        public event Action<long, bool> NavigationButtonClick;

        public MilitaryReportItemContext()
        {
        }

        public override void Set(Message message)
        {
            // Opens a user read context for this call only. Callers that already hold one use the
            // two-argument Set.
            using (UserReadContext user = AppModel.ReadUser())
                Set(user, message);
        }

        public void Set(UserReadContext user, Message message)
        {
            base.Set(message);
            if (message == null || message.Body == null || message.Header == null) return;

            // Reset for each message, so a reused item does not keep opening the monster form.
            _isMonsterBattleReport = false;
            // Reset on every Set because only a monster report turns it on.
            IsMonster.Set(false);

            switch (message.Body.TypeId)
            {
                case MessageTypeId.ReinforcmentArrived:
                case MessageTypeId.TroopsSentBack:
                    ReportType.Set((int)ActionType.Reinforcement);
                    IsPositive.Set(true);
                    break;
                case MessageTypeId.BattleResult:
                    ReportWithArtifact.Set(message.Body.ArtifactTypeId.HasValue);
                    IsPositive.Set(AdvisersReportHelper.GetWonState(message));
                    // Runs after the won state is stored, so a monster attack order overrides it
                    // with true. An order with no matching case leaves ReportType at its earlier
                    // value.
                    SetReportType(message.Body.BattleResult.AttackerTroopsOrder);
                    break;
                case MessageTypeId.MilitaryTextMessage:
                    _clientAction = message.Body.ClientAction;
                    ReportType.Set(message.Body.ClientIconTypeId ?? 0);
                    IsPositive.Set(message.Body.Successful ?? false);
                    break;
            }

            // A shadow battle seen by anyone other than its attacker shows a shadow avatar and
            // skips all notes, so no monster level or picture is set.
            if (message.Body.BattleResult != null && message.Body.BattleResult.IsShadow == true &&
                message.Body.BattleResult.AttackerUserId != AppModel.UserId)
            {
                AvatarContext.SetShadow();
            }
            else
            {
                AdvisersReportHelper.Notes notes = AdvisersReportHelper.GetNotes(message);

                // Sources are tried in order: user, location, raid location, monster attack
                // result, mine info, location info. A monster location or a monster attack result
                // turns on IsMonster instead of setting the avatar.
                if (notes.UserNote != null)
                {
                    AvatarContext.Set(notes.UserNote);
                }
                else if (notes.LocationNote != null)
                {
                    if (!notes.LocationNote.IsMonster)
                        AvatarContext.Set(notes.LocationNote);
                    else
                        IsMonster.Set(true);
                }
                else if (notes.RaidLocation != null)
                {
                    AvatarContext.Set(notes.RaidLocation);
                }
                else if (message.Body.BattleResult != null && message.Body.BattleResult.MonsterAttackResult != null)
                {
                    IsMonster.Set(true);
                }
                else if (message.Body.BattleResult != null && message.Body.BattleResult.MineInfo != null)
                {
                    AvatarContext.Set(message.Body.BattleResult.MineInfo);
                }
                else if (message.Body.LocationInfo != null)
                {
                    AvatarContext.Set(message.Body.LocationInfo);
                }

                // IsMonster is reset at the start of Set, so only this message turns it on.
                if (IsMonster && message.Body.BattleResult != null && message.Body.BattleResult.MonsterAttackResult != null)
                {
                    // Level and picture change only when the static data knows the type or the
                    // skin. Otherwise the earlier values stay.
                    MonsterType monsterType = StaticData.Current.MonsterData.GetMonsterType(message.Body.BattleResult.MonsterAttackResult.MonsterTypeId);
                    if (monsterType != null)
                        MonsterLevel.Set(monsterType.Level);
                    
                    MonsterSkinType skinType = StaticData.Current.MonsterData.GetMonsterSkinType(message.Body.BattleResult.MonsterAttackResult.MonsterSkinTypeId);
                    if (skinType != null)
                        MonsterUrl.Set(skinType.SmallUrl);
                }
            }

            var details = AdvisersReportHelper.GetMilitaryDetails(user, message);
            // Reports without a battle have no losses text; every other state shows the localized
            // losses label.
            Description.Set(details.State == States.None
                                ? string.Empty
                                : Localizer.Instance.Localize("forms-battleResultForm-losses"));
            State.Set((int)details.State);
        }

        /// <summary>
        /// Fills the read flag, edit mode, the current date and time in short culture patterns, a
        /// fixed text and a random ActionType, without any message.
        /// </summary>
        public void SetFake()
        {
            IsRead.Set(UnityEngine.Random.value > .5f);
            IsInEditMode.Set(false);
            DateTime.Set(
                System.DateTime.Now.ToString(Localizer.Instance.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + Localizer.Instance.CurrentCulture.DateTimeFormat.ShortTimePattern));
            Message.Set("КОРОЛЬ АРТУР, НА НАС НАПАЛИ!");
            ReportType.Set(UnityEngine.Random.Range(0, Enum.GetNames(typeof(ActionType)).Length));
        }
        
        private void SetReportType(TroopsOrderId order)
        {
            switch (order)
            {
                case TroopsOrderId.Reinforcement:
                    ReportType.Set((int)ActionType.Reinforcement);
                    break;
                case TroopsOrderId.Occupation:
                    ReportType.Set((int)ActionType.Occupation);
                    break;
                case TroopsOrderId.Robbery:
                    ReportType.Set((int)ActionType.Robbery);
                    break;
                case TroopsOrderId.Intelligence:
                    ReportType.Set((int)ActionType.Intelligence);
                    break;
                case TroopsOrderId.MissileStrike1:
                    ReportType.Set((int)ActionType.MissileStrike);
                    break;
                case TroopsOrderId.MonsterAttack:
                    ReportType.Set((int)ActionType.MonsterAttack);
                    IsPositive.Set(true);
                    //Don't replace with MilitaryTextMessage, we need to have old translations for image popUp (monster key has report type of battle)
                    _isMonsterBattleReport = true;
                    break;
            }
        }

        public virtual void SetNavigation(UserReadContext user)
        {
            // Battle result form mode: hides the result details, shows the item in edit mode and
            // rebuilds the neighbour list from all military reports.
            ShowResultDetails.Set(false);
            IsInEditMode.Set(true);
            _isBattleResultForm = true;
            _nearestReports.Clear();

            IEnumerable<Message> military = MailHelper.GetMilitaryReports(user, MailHelper.MilitaryReportsTypes.All);
            var longs = military.Select(report => report.Header.Id).ToList();
            int index = longs.IndexOf(MessageId.Value);
            // Example: ids [10, 20, 30] with current 20 at index 1 give [30, 10], and current 30
            // gives [-1, 20]. An id missing from a non-empty list gives index -1, so slot 0 gets
            // the first id and slot 1 gets -1.
            _nearestReports.Add(index < longs.Count - 1 ? longs[index + 1] : -1);
            _nearestReports.Add(index > 0 ? longs[index - 1] : -1);

            // Slot 0 drives the previous button and slot 1 the next button, matching the click
            // handlers below.
            ShowPreviousReport.Set(_nearestReports[0] != -1);
            ShowNextReport.Set(_nearestReports[1] != -1);
            ShowLabel.Set(ShowPreviousReport.Value || ShowNextReport.Value);
        }

        public override void ShowDetails()
        {
            base.ShowDetails();

            // A client action from the message replaces opening a report form.
            if (_clientAction != null)
            {
                NavigationHelper.PerformClientAction(_clientAction);
                return;
            }

            // Monster attack battles open the monster report form. Every other report opens the
            // battle result form for the same message id.
            if (!_isMonsterBattleReport)
            {
                AppViewModel.Forms.Open(FormType.BattleResultReportForm, new BattleResultContext.State(){ MessageId = MessageId.Value});
            }
            else
            {
                AppViewModel.Forms.Open(FormType.MonsterBattleReportForm, new MonsterBattleContext.State(){ MessageId = MessageId.Value });
            }
        }

        public override void Delete()
        {
            base.Delete();
            // In the battle result form the deleted report was the one on screen, so the previous
            // form is opened.
            if (_isBattleResultForm)
            {
                AppViewModel.Forms.OpenPrevious();
            }
        }

        public void ShowNextReportClick()
        {
            // Next reads slot 1, the report before the current one in the military list.
            ShowNearestReport(1);
        }

        public void ShowPreviousReportClick()
        {
            // Previous reads slot 0, the report after the current one in the military list.
            ShowNearestReport(0);
        }

        private void ShowNearestReport(int index)
        {
            long messageId = _nearestReports[index];
            if (messageId == -1 || NavigationButtonClick == null)
                return;

            // showReport is true when the neighbour is the report that was open before this one.
            bool showReport = _previouslyOpened == _nearestReports[index];
            using (UserReadContext user = AppModel.ReadUser())
            {
                // A neighbour that is no longer among the user's messages is ignored, and
                // _previouslyOpened keeps its earlier value.
                Message message = user.Messages.Messages.FirstOrDefault(m => m.Header.Id == messageId);
                if (message == null)
                    return;

                // Stored only after the neighbour is found, so any click that returns early leaves
                // the earlier value.
                _previouslyOpened = MessageId.Value;
            }

            NavigationButtonClick(messageId, showReport);
        }
    }
}
