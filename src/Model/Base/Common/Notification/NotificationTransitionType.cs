/*
 * Targets a notification can open, named by form and tab; Undefined is 0, the default when no
 * target is set.
 */
using JetBrains.Annotations;

namespace Assets.Model.Base.Common.Notification
{
    [UsedImplicitly]
    public enum NotificationTransitionType
    {
        Undefined,
        ClanFormRecommendationsTab,
        EmbassyFormAllianceInfoTab,
        BuildingShopFormCommandTab,
        BuildingShop,
        AdvisersFormTech,
        DailyQuestsForm,
        MailForm,
        AdvisersFormTradeReportsTab,
        HeroItemsStorage,
        HeroWeaponsStorage,
        HeroCraftingOrderTab
    }
}
