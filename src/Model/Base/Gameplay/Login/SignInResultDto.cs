/*
 * Response of the "SignIn2" game command, under short JSON keys. A wrapper pairs the sign-in
 * result with optional static data, and the result carries session, user, notes, quests, prices
 * and many client tuning values. SignInCmd.OnOkImpl checks the redirect and reset fields first,
 * then passes the whole result to AppModel.Settings.Update before applying the user and manager
 * data.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.DailyEvents.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Notes;
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
    public class SignInResultDto2
    {
        [JsonAttribute("l")]
        public SignInResultDto SignInResult;
        /// <summary>
        /// When null, SignInCmd loads static data from its cache using StaticDataHash instead.
        /// </summary>
        [JsonAttribute("s")]
        public StaticData StaticData;
    }

    public class SignInResultDto
    {
        /// <summary>
        /// A non-null value makes SignInCmd sign in again at this address with the same request,
        /// and nothing else in the response is applied.
        /// </summary>
        [JsonAttribute("r")]
        public string RedirectionSegmentAddress;

        [JsonAttribute("a")]
        public List<string> ServerAddresses;

        [JsonAttribute("w")]
        public string ContentAddress;

        [JsonAttribute("k")]
        public string SessionId;

        [JsonAttribute("c")]
        public string LocaleName;

        /// <summary>
        /// Key under which static data is loaded from or saved to StaticDataCache.
        /// </summary>
        [JsonAttribute("s")]
        public string StaticDataHash;

        [JsonAttribute("i")]
        public int SegmentId;

        /// <summary>
        /// Copied to AppModel.ServerTime.UtcNow.
        /// </summary>
        [JsonAttribute("t")]
        public DateTime ServerTime;

        [JsonAttribute("e")]
        public long RefreshTimeoutMs;

        [JsonAttribute("chu")]
        public int ChatUsersPerRadioRoom;

        [JsonAttribute("chm")]
        public int ChatMaxMessagesPerRoom;

        [JsonAttribute("auto")]
        public bool AutoRefreshEnabled;

        /// <summary>
        /// True makes SignInCmd report a new registered user to advertising after the model starts.
        /// </summary>
        [JsonAttribute("n")]
        public bool IsNewUser;

        [JsonAttribute("g")]
        public bool FirstSignInToday;

        [JsonAttribute("x")]
        public bool RegisteredToday;

        [JsonAttribute("u")]
        public User User;

        [JsonAttribute("f")]
        public List<long> UserFriendIds;

        /// <summary>
        /// SignInCmd appends a note for the signed-in user before passing the list on, so this list
        /// must not be null.
        /// </summary>
        [JsonAttribute("o")]
        public List<UserNote> UserNotes;

        [JsonAttribute("z")]
        public List<string> SignInParameters;

        [JsonAttribute("lm")]
        public List<GlobalMessage> LastGlobalMessages;

        [JsonAttribute("l")]
        public List<LocationNote> LocationNotes;

        [JsonAttribute("y")]
        public List<AllianceNote> AllianceNotes;

        [JsonAttribute("gmd")]
        public Dictionary<int, GlobalMissionUiData> GlobalMissionsClientData;

        [JsonAttribute(".d")]
        public DailyEventData DailyEventData;

        [JsonAttribute("rp")]
        public Dictionary<int, double> ResurrectionPrices;

        [JsonAttribute("q")]
        public List<Quest> Quests;

        [JsonAttribute("lb")]
        public int LoyaltyBonus;

        [JsonAttribute(".li")]
        public int? LoyaltyBonusIndex;

        [JsonAttribute("up")]
        public List<IapProduct> UnityProducts;

        /// <summary>
        /// Loaded into AppModel.Payments as the store.
        /// </summary>
        [JsonAttribute("mp")]
        public List<IapProduct> MobilePrices;

        [JsonAttribute("lv")]
        public int LastClientVersion;

        /// <summary>
        /// Passed to AppModel.IapManager.Init.
        /// </summary>
        [JsonAttribute(".bd")]
        public int ShowBankDiscount;


        [JsonAttribute(".gi")]
        public string GameId;

        [JsonAttribute("gc")]
        public string ClusterGroup;

        [JsonAttribute(".ra")]
        public int RealAppId;

        [JsonAttribute(".rn")]
        public int RealNetId;

        [JsonAttribute(".ri")]
        public int RealClusterId;

        [JsonAttribute(".rr")]
        public AppRate.AppRateRecomendation AppRateRecomendation;

        /// <summary>
        /// Only an explicit true wipes settings and asks for a restart; null or false lets sign-in
        /// continue.
        /// </summary>
        [JsonAttribute(".rs")]
        public bool? ResetDeviceStorage;

        [JsonAttribute(".rc")]
        public int? ResourceCleanTimeout;

        [JsonAttribute(".sw")]
        public int? SkipWizardDelay;

        [JsonAttribute(".swr")]
        public int? SkipWizardDelayAfterRestart;

        [JsonAttribute(".wf")]
        public int? WizardFoggingMilliseconds;

        [JsonAttribute(".wd")]
        public int? WizardFoggingMillisecondsDelay;

        [JsonAttribute(".wa")]
        public int? WizardArrowMillisecondsDelay;

        [JsonAttribute(".ul")]
        public int? MapUnitsLimit;

        [JsonAttribute(".lu")]
        public int LevelUpShowLevel;

        [JsonAttribute(".uu")]
        public bool UpgradeableUnitsEnabled;

        [JsonAttribute(".ex")]
        public bool ExtendedHistoryEnabled;

        [JsonAttribute(".cp")]
        public string CrossPromoServiceUrl;

        [JsonAttribute(".dc")]
        public bool DuplicatedCredentialsRemoving;
    }
}
