/*
 * Quest completion codes in sparse blocks: screen openings up to 20, user views 30 to 32, group
 * joins 110 to 113, ids 140 to 142.
 */
namespace Assets.Model.Base.Gameplay.Quests.Completions {
    public enum QuestCompletionByClientCode {
        /// <summary>
        /// None at zero is what an unset value reads as.
        /// </summary>
        None = 0,
        OpenAchievements = 5,
        OpenRatings = 6,
        OpenProfile = 7,
        OpenMail = 8,
        OpenAdviser = 9,
        OpenFullScreen = 10,
        OpenHelp = 19,
        OpenBlackMarket = 20,
        OpenUserDemo = 30,
        OpenUserBeginner = 31,
        OpenUserEnemy = 32,
        OpenSceneObject = 50,
        OpenTreasure = 60,
        OpenTowersMap = 70,
        AddKnownUser = 100,
        LikeFacebook = 110,
        JoinGroupOdnoklassniki = 111,
        JoinGroupMailRu = 112,
        JoinGroupVk = 113,
        CreateGlobalId = 140,
        CreateFacebookId = 141,
        BindAccountExternalId = 142
    }
}
