/*
 * Localization keys kept as named constants so UI code refers to one name instead of repeating
 * string literals. Most values follow a dashed section prefix followed by the form or control and
 * element. They are grouped by the screen they serve: yes and no answers, map coordinates, user
 * level, member absence, radar distance, clan achievements, embassy and ratings.
 */
using JetBrains.Annotations;

namespace Assets.Model.Base.Common.Localization
{
    [UsedImplicitly]
    public static class LocalizationKeys
    {
        /// <summary>
        /// These are const, so a changed value only reaches other assemblies once they are
        /// recompiled.
        /// </summary>
        public const string NO = "global-app_no";
        public const string YES = "global-app_yes";

        /// <summary>
        /// Unlike its neighbours this value has no dashed prefix, just two question marks.
        /// </summary>
        public const string EMPTY_COORDINATE = "??";

        // like "XXX-XX" in star maps
        public const string MAP_POS_X = "forms-common-mapPosX";
        public const string MAP_POS_Y = "forms-common-mapPosY";

        public const string USER_LEVEL = "controls-userProfileControl-userProfileControl_level";

        /// <summary>
        /// The five absence keys run by suffix from today through yesterday, two days and three
        /// days to long time.
        /// </summary>
        public const string WasAFKSinceMorning = "controls-MemberStateControl_state_today";
        public const string WasAFKSinceYesterday = "controls-MemberStateControl_state_yesterday";
        public const string WasAFKForTwoDays = "controls-MemberStateControl_state_2_days";
        public const string WasAFKForThreeDays = "controls-MemberStateControl_state_3_days";
        public const string WasAFKForAges = "controls-MemberStateControl_state_long_time";

        public const string KmAway = "forms-formRadar_itemRenderer_radarItemRendererView_distance";

        public const string AchievementLevelHasNotBeenReached = "controls-clan_achievement_not_gained";

        public const string EMBASSY_CLANS_COUNT = "forms-formEmbassy_embassyCount";
        public const string EMBASSY_DO_YOU_WANT_REMOVE_CLAN = "forms-formEmbassy_embassyItem_popup_cancelClan_description";

        /// <summary>
        /// Rating keys come from several forms, so their prefixes differ.
        /// </summary>
        public const string RATINGS_MY_PLACE = "forms-GlobalMission-ratingPlace";
        public const string RATINGS_SHOW_ME = "forms-formRating_show_me";
        public const string RATINGS_SHOW_ALL_USERS = "forms-formGM_button_showAll";
        public const string RATINGS_SHOW_MY_ALLY = "forms-formRating_tabButton_alliances_show_my";
        public const string RATINGS_SHOW_ALL_ALLIES = "forms-formRating_tabButton_alliances_show_all";
    }
}
