/*
 * Builds an immutable snapshot of server-driven feature switches from one sign-in result. Most
 * flags are true only when a fixed string appears as an entry in SignInParameters. Numeric and
 * text settings are copied from typed dto fields, and only MapUnitsLimit gets a default.
 * Sub-settings come from LocalStorageSettings, BlackMarketSettings and UnitSettings.Create, and
 * disabled languages are parsed from a prefixed parameter entry. Every field is readonly, so a new
 * sign-in result needs a new instance.
 */
namespace Assets.Model.Base.Common.Settings
{
    using System;

    using Assets.Model.Base.Gameplay.Login;

    public class FeatureSettings
    {
        /// <summary>
        /// Empty, never null, when no entry contains disabled_languages.
        /// </summary>
        public readonly string[] DisabledLanguages;
        public readonly LocalStorageSettings LocalStorage;
        public readonly UnitSettings Unit;
        public readonly BlackMarketSettings BlackMarket;
        public readonly bool TowersEnabled;
        public readonly bool HelpshiftDisabled;
        public readonly bool FilterTopAchievements;
        public readonly bool NotificationTrackingDisabled;
        public readonly bool LoyaltyProgramEnabled;
        public readonly bool KayakoEnabled;
        public readonly bool ConsumablesEnabled;
        public readonly bool MultiServerIsDisabled;
        public readonly bool KoreanChineseEnabled;
        public readonly bool IsAnimationEnabled;
        public readonly bool BlackMarketDisabledOnHud;
        public readonly bool FpsManagerDisabled;
        public readonly string DebugConsoleCommand;
        /// <summary>
        /// Nullable values are copied as they are from the dto, so a null reaches consumers, who
        /// choose their own fallback.
        /// </summary>
        public readonly int? ResourceCleanTimeout;
        public readonly bool CheckCacheReadyDisable;
        public readonly int? SkipWizardDelay;
        public readonly int? SkipWizardDelayAfterRestart;
        public readonly int? WizardFoggingMilliseconds;
        public readonly int? WizardFoggingMillisecondsDelay;
        public readonly int? WizardArrowMillisecondsDelay;
        public readonly bool IsNewUser;
        public readonly bool UseRefreshableMap;
        public readonly bool UseRefreshableUnitsMap;
        public readonly int MapUnitsLimit;
        public readonly int LevelUpShowLevel;
        public readonly bool UpgradeableUnitsEnabled;
        public readonly bool TriggersEnabled;
        public readonly bool IsMissilesEnabled;
        public readonly bool ExtendedHistoryEnabled;
        public readonly string CrossPromoServiceUrl;
        public readonly bool DuplicatedCredentialsRemoving;

        public FeatureSettings(SignInResultDto dto)
        {
            LocalStorage = new LocalStorageSettings(dto);
            BlackMarket = new BlackMarketSettings(dto);
            Unit = UnitSettings.Create(dto);
            DisabledLanguages = GetDisabledLanguages(dto);

            // Each parameter string is matched character for character, so it must be spelled
            // exactly as the server sends it.
            FilterTopAchievements = dto.SignInParameters.Contains("filter_top_acievements");
            TowersEnabled = dto.SignInParameters.Contains("towers_enabled");
            HelpshiftDisabled = dto.SignInParameters.Contains("helpshift_disabled");
            NotificationTrackingDisabled = dto.SignInParameters.Contains("notification_tracking_disabled");
            // Unlike the others, this flag comes from a number: a LoyaltyBonus of 5 gives true,
            // while 0 or a negative value gives false.
            LoyaltyProgramEnabled = dto.LoyaltyBonus > 0;
            KayakoEnabled = dto.SignInParameters.Contains("k_e");
            ConsumablesEnabled = dto.SignInParameters.Contains("consumables_enabled");
            MultiServerIsDisabled = dto.SignInParameters.Contains("msd");
            KoreanChineseEnabled = dto.SignInParameters.Contains("korean_chinese_enabled");
            IsAnimationEnabled = dto.SignInParameters.Contains("anim_e");
            BlackMarketDisabledOnHud = dto.SignInParameters.Contains("bmdoh");
            FpsManagerDisabled = dto.SignInParameters.Contains("fps");
            CheckCacheReadyDisable = dto.SignInParameters.Contains("ccrd");
            UseRefreshableMap = dto.SignInParameters.Contains("urm");
            UseRefreshableUnitsMap = dto.SignInParameters.Contains("urum");
            TriggersEnabled = dto.SignInParameters.Contains("trigger_events_enabled");
            IsMissilesEnabled = dto.SignInParameters.Contains("missile_enabled");
            // Reaches through User.GameData.CommonData, so the sign-in result must carry user game
            // data or construction throws.
            DebugConsoleCommand = dto.User.GameData.CommonData.ShowConsoleCommand;
            ResourceCleanTimeout = dto.ResourceCleanTimeout;
            SkipWizardDelay = dto.SkipWizardDelay;
            SkipWizardDelayAfterRestart = dto.SkipWizardDelayAfterRestart;
            WizardFoggingMilliseconds = dto.WizardFoggingMilliseconds;
            WizardFoggingMillisecondsDelay = dto.WizardFoggingMillisecondsDelay;
            WizardArrowMillisecondsDelay = dto.WizardArrowMillisecondsDelay;
            IsNewUser = dto.IsNewUser;
            // Defaults to 150 when the server sends no limit; an explicit 0 stays 0.
            MapUnitsLimit = dto.MapUnitsLimit ?? 150;
            LevelUpShowLevel = dto.LevelUpShowLevel;
            UpgradeableUnitsEnabled = dto.UpgradeableUnitsEnabled;
            ExtendedHistoryEnabled = dto.ExtendedHistoryEnabled;
            CrossPromoServiceUrl = dto.CrossPromoServiceUrl;
            DuplicatedCredentialsRemoving = dto.DuplicatedCredentialsRemoving;
        }

        /// <summary>
        /// Finds the first entry that contains disabled_languages, a substring match unlike the
        /// flags. It returns the part between the first and second colon, split on semicolons:
        /// "disabled_languages:zh-CN;ko-KR" yields ["zh-CN", "ko-KR"].
        /// </summary>
        private string[] GetDisabledLanguages(SignInResultDto dto)
        {
            var data = dto.SignInParameters.Find(p => p != null && p.Contains("disabled_languages"));
            if (data == null)
            {
                return new string[0];
            }

            // An entry with no colon throws IndexOutOfRangeException, and a trailing semicolon
            // leaves an empty last element.
            var languages = data.Split(':')[1].Split(';');
            return languages;
        }
    }
}
