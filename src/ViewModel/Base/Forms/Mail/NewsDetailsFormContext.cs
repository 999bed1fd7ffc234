/*
 * Shows one global news message with next and previous buttons and an action button. Refresh fills
 * the text properties and enables the navigation buttons from the message's position in
 * GlobalMessages. It also schedules marking the message read on the next frame. Next and previous
 * open a fresh NewsDetailsForm with the neighbouring message and carry LeafThroughUnreadOnly
 * forward; in that mode next jumps to the first later unread message. The goto button runs the
 * message's ActionOnRead, which can open a building, a shop, the bank, the map or a url, and
 * closes the form for some outcomes.
 */
using System.Linq;

using AppModel = Assets.Model.Base.AppModel;

using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class NewsDetailsFormContext : FormContext<NewsDetailsFormContext.State>
    {
        public readonly StringProperty NewsTitle = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly StringProperty NewsPictureUrl = new StringProperty();
        public readonly StringProperty NewsDateText = new StringProperty();
        public readonly BoolProperty IsNextButtonEnabled = new BoolProperty();
        public readonly BoolProperty IsPrevButtonEnabled = new BoolProperty();

        public class State
        {
            public GlobalMessage Message;
            // если == true - перелистывать можно только непрочитанные сообщения
            public bool LeafThroughUnreadOnly;
        }

        public NewsDetailsFormContext()
        {
        }

        protected override void Initialize(Model.Base.Gameplay.UserReadContext user)
        {
            base.Initialize(user);
            // принудительно отключаем возможность возвращаться назад
            CanGoBack.Set(!CurrentState.LeafThroughUnreadOnly);
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            var msg = CurrentState.Message;
            // Without a message nothing is refreshed, so the buttons and text keep their previous
            // state.
            if (msg == null) 
                return;

            // Navigation state is recomputed on each refresh from the current list.
            SetNavigationButtonsState(user);

            if (!user.Messages.IsRead(msg))
            {
                // The write is deferred to the next frame and made in its own EditUser scope
                // instead of inside this read pass; only the id is passed along.
                AppViewModel.CallOnNextFrame(MarkMsgAsRead, msg.Id, "NewsDetailsFormContext.MarkMsgAsRead");
            }

            NewsTitle.Set(msg.Header);
            Description.Set(msg.Text);
            NewsPictureUrl.Set(msg.PathToImage);
            NewsDateText.Set(CurrentState.Message.FromTime != null
                ? Model.Base.Common.Localization.Localizer.GetLocalDateString(CurrentState.Message.FromTime.Value)
                : string.Empty);
        }

        /// <summary>
        /// Runs on the next frame with the id captured in Refresh.
        /// </summary>
        private void MarkMsgAsRead(int msgId)
        {
            using (var usr = AppModel.EditUser())
            {
                usr.Messages.MarkGlobalMessageAsRead(msgId);
            }
        }

        private GlobalMessage GetNextNewsMessage(UserReadContext user)
        {
            GlobalMessage msg = null;
            // In unread-only mode the result is the first unread message placed after the current
            // one. For example, for [A read, B current, C read, D unread] it returns D, and it
            // returns null when none is left.
            if (CurrentState.LeafThroughUnreadOnly)
            {
                msg = user.Messages.GlobalMessages.FirstOrDefault(msg1 => 
                    !user.Messages.IsRead(msg1) && user.Messages.GlobalMessages.IndexOf(CurrentState.Message) < user.Messages.GlobalMessages.IndexOf(msg1)
                    );
            }
            else
            {
                var idx = user.Messages.GlobalMessages.IndexOf(CurrentState.Message);
                // The last message has no next, and an empty list also ends here, since its
                // IndexOf of -1 equals Count - 1.
                if (idx == user.Messages.GlobalMessages.Count - 1)
                    return null;
                msg = user.Messages.GlobalMessages[idx + 1];
            }
            return msg;
        }

        /// <summary>
        /// Previous always steps to the immediately preceding message, read or unread, whatever
        /// LeafThroughUnreadOnly says.
        /// </summary>
        private GlobalMessage GetPrevGlobalMessage(UserReadContext user)
        {
            GlobalMessage msg = null;
            var idx = user.Messages.GlobalMessages.IndexOf(CurrentState.Message);
            // Index 0 has no previous; a missing message gives -1 and also has none.
            if (idx <= 0)
                return null;
            msg = user.Messages.GlobalMessages[idx - 1];
            return msg;
        }

        private void SetNavigationButtonsState(Model.Base.Gameplay.UserReadContext user)
        {
            // Both buttons use the same lookups as the click handlers, so an enabled button
            // matches what a click would find while the list is unchanged.
            var nextMsg = GetNextNewsMessage(user);
            IsNextButtonEnabled.Set(nextMsg != null);
            var prevMsg = GetPrevGlobalMessage(user);
            IsPrevButtonEnabled.Set(prevMsg != null);
        }

        public void OnNextNewsClick()
        {
            using (var usr = AppModel.ReadUser())
            {
                var nextMsg = GetNextNewsMessage(usr);
                if (nextMsg != null)
                {
                    // A new form is opened rather than this one being updated, and the unread-only
                    // mode is carried to it.
                    AppViewModel.Forms.Open(FormType.NewsDetailsForm, new State { Message = nextMsg, LeafThroughUnreadOnly = CurrentState.LeafThroughUnreadOnly });
                }
            }
        }

        public void OnPrevNewsClick()
        {
            using (var usr = AppModel.ReadUser())
            {
                var prevMsg = GetPrevGlobalMessage(usr);
                if (prevMsg != null)
                {
                    AppViewModel.Forms.Open(FormType.NewsDetailsForm, new State { Message = prevMsg, LeafThroughUnreadOnly = CurrentState.LeafThroughUnreadOnly });
                }
            }
        }

        public void OnDiscussClick()
        {
            // The forum address comes from the localization table under news-forumLink and is
            // opened through AnalyticsManager.
            AnalyticsManager.OpenUrl(Localizer.Instance.Localize("news-forumLink"));
        }

        public void OnGotoButtonClick()
        {
            var action = CurrentState.Message.ActionOnRead;

            // With no action the form closes before the read scope and the method returns.
            if (action == null)
            {
                AppViewModel.Forms.Close();
                return;
            }

            using (var usr = AppModel.ReadUser())
            {
                if (action != null)
                {
                    switch (action.Type)
                    {
                        case ClientActionType.OpenBuilding:
                            // Without a building type the method returns and the form stays open.
                            if (action.ArgInt == null) return;
                            // For the black market its form opens and the building lookup is
                            // skipped.
                            if (action.ArgInt == SceneObjectTypeId.BlackMarket)
                            {
                                AppViewModel.Forms.Open(FormType.BlackMarketForm);
                                break;
                            }
                            // A building of that type is looked up in the user's sector; when none
                            // is found the form closes instead.
                            var bld = usr.Sector.GetBuildingByType(action.ArgInt.Value);
                            if (bld == null)
                            {
                                AppViewModel.Forms.Close();
                                break;
                            }
                            AppViewModel.Forms.OpenBuilding(bld);
                            break;
                        // OpenQuest, OpenTechnologyTree and OpenGift take no action here and leave
                        // the form open.
                        case ClientActionType.OpenQuest:
                            break;
                        case ClientActionType.OpenUrl:
                            // The url comes from ArgStr, and the form is left open.
                            AnalyticsManager.OpenUrl(action.ArgStr);
                            break;
                        case ClientActionType.OpenBank:
                            AppViewModel.Forms.Open(FormType.BankFormTDR);
                            break;
                        case ClientActionType.OpenUnitShop:
                            // ArgInt2 selects the tab, 0 when it is missing, and ArgInt is the
                            // scene object type to scroll to. For example, ArgInt2 2 with ArgInt
                            // 15 opens tab 2 scrolled to type 15.
                            AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State { TabToOpen = (UnitShopContext.Tab)(action.ArgInt2 ?? 0), ScrollToSceneObjectTypeId = action.ArgInt ?? (int?)null });
                            break;
                        case ClientActionType.OpenBuildingShop:
                            AppViewModel.Forms.Open(FormType.BuildingShopForm);
                            break;
                        case ClientActionType.OpenMap:
                            // The coordinates are used only when both are present; otherwise the
                            // map opens with no position.
                            if (action.ArgInt != null && action.ArgInt2 != null)
                            {
                                AppViewModel.SceneManager.OpenMap(new MapPos(action.ArgInt.Value, action.ArgInt2.Value), GlobalMapContext.GlobalMapStates.Normal, true);
                            }
                            else
                            {
                                AppViewModel.SceneManager.OpenMap(GlobalMapContext.GlobalMapStates.Normal, true);
                            }
                            // The form is closed after the map opens, in both branches.
                            AppViewModel.Forms.Close();
                            break;
                        case ClientActionType.OpenTechnologyTree:
                            break;
                        case ClientActionType.OpenGift:
                            break;
                        // Any other action type closes the form and does nothing else.
                        default:
                            AppViewModel.Forms.Close();
                            break;
                    }
                }
                else
                {
                    AppViewModel.Forms.Close();
                }
            }
        }

        public override void OnBackClick()
        {
            // If CloseOpenedPopupOnBackClick returns true, the back press ends there; otherwise
            // OpenPreviousToType is called with MailForm.
            if (AppViewModel.CloseOpenedPopupOnBackClick())
                return;

            AppViewModel.Forms.OpenPreviousToType(FormType.MailForm);
        }
    }
}
