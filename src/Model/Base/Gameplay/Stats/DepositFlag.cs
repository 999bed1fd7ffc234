/*
 * Deposit flag codes 0 and 2 to 12; not bit flags, since there is no Flags attribute and values
 * like 3 overlap bits.
 */
namespace Assets.Model.Base.Gameplay.Stats {
    public enum DepositFlag {
        Normal = 0,
        FirstDepositQuest = 2,
        EarnedAmount = 3,
        BlackFridaySale = 4,
        FacebookMobilePayment = 5,
        UnlimitedWeekend = 6,
        MayHolidays = 7,
        FacebookMobilePaymentPe = 8,
        JulyThe4Th = 9,
        LaborDay = 10,
        FacebookGiftCardPayment = 11,

        FacebookNppPayment = 12
    }
}
