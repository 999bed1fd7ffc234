/*
 * Wraps one model notification for the popup. The constructor copies the notification's message
 * and transition type, and OnClicked turns that transition into a form to open, usually with a
 * state object that picks the tab. The transition is kept as an int in an IntProperty and cast
 * back to NotificationTransitionType on click, so the value held by the property decides the
 * target form.
 */
namespace Assets.ViewModel.Base.Controls.NotificationPopup {
    using Forms.BuildingShop;
    using Forms.Hero;
    using Common.Contextes;
    using Common.Contextes.Core;
    using Common.Navigation;
    using Forms.Advisers;
    using Forms.Clans;
    using Forms.Embassy;
    using Model.Base;
    using Model.Base.Common.Notification;
    using Model.Base.Gameplay.Misc;

    public class NotificationContext : RefreshableContext {
        public readonly StringProperty Text = new StringProperty();

        public readonly IntProperty Transition = new IntProperty();

        /// <summary>
        /// The notification must not be null, because both of its fields are read right away; the
        /// object itself is not kept after construction.
        /// </summary>
        public NotificationContext(Notification notification) {
            this.Transition.Set((int) notification.TransitionType);
            this.Text.Set(notification.Message);
        }

        public void OnClicked() {
            // If the value matches no case, the click does nothing.
            switch ((NotificationTransitionType) this.Transition.Value) {
                case NotificationTransitionType.ClanFormRecommendationsTab:
                    AppViewModel.Forms.Open(FormType.ClanForm,
                        new ClanContext.State { TabToOpen = ClanContext.Tab.Recommendations });
                    break;
                case NotificationTransitionType.EmbassyFormAllianceInfoTab:
                    AppViewModel.Forms.Open(FormType.EmbassyForm,
                        new EmbassyContext.State {TabToOpen = EmbassyContext.Tab.AllianceInfo});
                    break;
                case NotificationTransitionType.BuildingShopFormCommandTab:
                    AppViewModel.Forms.Open(FormType.BuildingShopForm,
                        new BuildingShopContext.State {TabToOpen = BuildingShopContext.Tabs.Command});
                    break;
                // BuildingShop, DailyQuestsForm and MailForm pass a null state, which leaves the
                // choice of tab to the form. BuildingShopFormCommandTab opens the same building
                // shop form on the Command tab.
                case NotificationTransitionType.BuildingShop:
                    AppViewModel.Forms.Open(FormType.BuildingShopForm, null);
                    break;
                case NotificationTransitionType.AdvisersFormTech:
                    AppViewModel.Forms.Open(FormType.AdvisersForm,
                        new AdvisersContext.State {Tab = AdvisersContext.Tabs.ScientificReports});
                    break;
                case NotificationTransitionType.DailyQuestsForm:
                    AppViewModel.Forms.Open(FormType.DailyQuestsForm, null);
                    break;
                case NotificationTransitionType.MailForm:
                    AppViewModel.Forms.Open(FormType.MailForm, null);
                    break;
                case NotificationTransitionType.AdvisersFormTradeReportsTab:
                    AppViewModel.Forms.Open(FormType.AdvisersForm,
                        new AdvisersContext.State {Tab = AdvisersContext.Tabs.TradeReports});
                    break;
                // Both hero storage transitions open ClothesForm and differ only in the equipment
                // tab, Clothes or Weapon.
                case NotificationTransitionType.HeroItemsStorage:
                    AppViewModel.Forms.Open(FormType.ClothesForm,
                        new ClothesFormContext.State { TabToOpen = ClothesFormContext.EquipmentTabs.Clothes });
                    break;
                case NotificationTransitionType.HeroWeaponsStorage:
                    AppViewModel.Forms.Open(FormType.ClothesForm,
                        new ClothesFormContext.State { TabToOpen = ClothesFormContext.EquipmentTabs.Weapon });
                    break;
                // Crafting orders open the forge form, not the clothes form, on its CraftingOrder
                // tab.
                case NotificationTransitionType.HeroCraftingOrderTab:
                    AppViewModel.Forms.Open(FormType.ForgeForm,
                        new ForgeFormContext.State { TabToOpen = ForgeFormContext.Tab.CraftingOrder });
                    break;
            }
        }
    }
}
