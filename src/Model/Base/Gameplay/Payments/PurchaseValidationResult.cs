/*
 * Purchase validation outcomes: Success is one, and values two to twelve each name a distinct
 * other outcome.
 */
namespace Assets.Model.Base.Gameplay.Payments {
    public enum PurchaseValidationResult {
        /// <summary>
        /// Unknown is zero, the default of an unset value.
        /// </summary>
        Unknown = 0,
        Success = 1,
        InvalidSignature = 2,
        InvalidPayload = 3,
        Duplicate = 4,
        InvalidProduct = 5,
        InvalidUser = 6,
        InvalidCluster = 7,
        PurchaseExpired = 8,
        InvalidApp = 9,
        InvalidTransactionId = 10,
        InvalidReceipt = 11,
        ForceCloseTransaction = 12
    }
}
