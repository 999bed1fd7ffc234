/*
 * Checks that the bottom menu's loyalty, mail and advisers buttons open their popup and forms. The
 * session restarts with sign-in data that carries a loyalty bonus, and that bonus's popup must be
 * closed before the button can open it again. The test then adds a battle report and a user
 * letter. It expects the mail form to list one dialog and the advisers form to show only the
 * report, with id 7202.
 */
using System;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene;
using Assets.ViewModel.Base.Forms.Advisers;
using Assets.ViewModel.Base.Forms.Mail;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Controls.MainScene.Navigation;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The bottom menu's loyalty, mail and advisers buttons, for a user whose sign-in gave a
    /// loyalty bonus.
    /// </summary>
    public class BottomMenuButtonsTests : FormJobs
    {
        [Fact]
        public void TheLoyaltyMailAndAdvisersButtonsOpenTheirPopupAndForms()
        {
            SignedInSession.StartAfresh("{\"l\":{\"lb\":35,\".li\":2}}");
            // The popup of the sign-in's bonus is closed first.
            SignedInSession.StepUntil(() => AppViewModel.OverlayForms.OpenedPopupType == PopupType.LoyaltyPopup, "the sign-in's loyalty popup");
            // CloseSync closes the loyalty popup right away, so OpenPopupBy sees the button's own
            // opening rather than the sign-in's.
            SignedInSession.Run(() => AppViewModel.OverlayForms.CloseSync(PopupType.LoyaltyPopup));
            var menu = (BottomMenuContext)FormSteps.SceneContext<BottomMenuView>();

            var loyalty = OpenPopupBy<LoyaltyPopupContext>(AppViewModel.OverlayForms, PopupType.LoyaltyPopup, menu.OnLoyaltyClick);
            // The reward of 35 is the lb value given in the sign-in data.
            Assert.Equal(35, loyalty.CurrentDayReward.Value);

            // A military report and a letter, the newest, which opens no report by itself.
            EditUser(user =>
            {
                // The report is added straight to the raw message list, while the letter goes
                // through AddMessage with true.
                user.RawGameData.MessageData.Messages.Add(new Message
                {
                    Header = new MessageHeader { Id = 7202, Revision = 1 },
                    Body = new MessageBody { TypeId = MessageTypeId.BattleResult, Time = DateTime.UtcNow, UserIdFrom = 901, BattleResult = new BattleResult { Time = DateTime.UtcNow, AttackerUserId = AppModel.UserId, DefenderUserId = 901, SectorUserId = 901, AttackerWon = true, AttackerTroopsOrder = TroopsOrderId.Robbery } }
                });
                user.Messages.AddMessage(new Message
                {
                    Header = new MessageHeader { Id = 7201 },
                    Body = new MessageBody { TypeId = MessageTypeId.UserMessage, UserIdFrom = 7001, UserIdTo = AppModel.UserId, Time = DateTime.UtcNow, Text = "Hello" }
                }, true);
            });
            var mail = OpenFormBy<MailFormContext>(FormType.MailForm, menu.OnShowMailClick);
            // Only the letter from user 7001 forms a dialog. The battle report does not appear in
            // the dialogs tab.
            Assert.Single(mail.DialogsTab.MailDialogItems);
            var advisers = OpenFormBy<AdvisersContext>(FormType.AdvisersForm, menu.OnShowAdvisersClick);
            // Single shows that the letter adds no military report, so the only report is the
            // battle result, 7202.
            Assert.Equal(7202, advisers.MilitaryReports.Reports.Single().MessageId.Value);
        }
    }
}
