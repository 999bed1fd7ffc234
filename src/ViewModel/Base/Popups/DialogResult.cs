/*
 * Flags enum of dialog results in which each member is one bit, so results combine and test with
 * bitwise operators, e.g. Yes | No is 8 | 16 = 24.
 */
using System;

namespace Assets.ViewModel.Base.Popups {
    /// <summary>
    /// Defines all possible dialog (popup) results.
    /// </summary>
    [Flags]
    public enum DialogResult {
        /// <summary>
        /// None is bit 0 with value 1, not zero, so default(DialogResult), which is 0, matches no
        /// member.
        /// </summary>
        None = 1 << 0,
        Ok = 1 << 1,

        Cancel = 1 << 2,

        Yes = 1 << 3,
        No = 1 << 4,

        BuyBoosts = 1 << 5,
        GoToBuildingShop = 1 << 6,

        Retry = 1 << 7,

        Continue = 1 << 8,
        Abort = 1 << 9,
        Relogin = 1 << 10,

        Support = 1 << 11,

        Download = 1 << 13,

        ByForCrystals = 1 << 14,
        GoToBlackMarket = 1 << 15,

        GoToDepository = 1 << 16,
        GoToBank = 1 << 17,

        /// <summary>
        /// The rate results take bits 18–23 in No/Yes pairs.
        /// </summary>
        RateNo = 1 << 18,
        RateYes = 1 << 19,
        RateDislikeNo = 1 << 20,
        RateDislikeYes = 1 << 21,
        RateEnjoyNo = 1 << 22,
        RateEnjoyYes = 1 << 23,

        ConntectToFb = 1 << 24,

        GoToGlobalMissions = 1 << 25
    }
}
