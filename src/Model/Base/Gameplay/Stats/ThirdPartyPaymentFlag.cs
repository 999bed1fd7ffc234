namespace Assets.Model.Base.Gameplay.Stats {
    /// <summary>
    /// Список флагов, показывающих на которых сайтах возможна пополнение через сторонние системы.
    /// </summary>
    public enum ThirdPartyPaymentFlag {
        /// <summary>
        /// No explicit values, so the members get 0, 1 and 2 in declaration order. Reordering them
        /// changes their numbers.
        /// </summary>
        Unknown,
        FbTrialPay,
        FacebookNppPayment
    }
}
