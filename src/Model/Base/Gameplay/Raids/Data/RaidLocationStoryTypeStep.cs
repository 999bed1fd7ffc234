/*
 * Describes one step of a raid story as read from JSON under short keys. It holds the step and
 * story ids, a picture, localized texts, the attacking and defensive location types with a bonus
 * for each, and level and strength values.
 */
using Assets.Model.Base.Common.Localization;
using Json;

namespace Assets.Model.Base.Gameplay.Raids.Data
{
	public class RaidLocationStoryTypeStep
	{
        [JsonAttribute("i")]
		public int StepId;
        [JsonAttribute("e")]
		public int StoryId;

        [JsonAttribute("p")]
		public string PictureUrl;
        [JsonAttribute("n")]
		public LocalizedText Name;
        [JsonAttribute("r")]
		public LocalizedText Intro;
        [JsonAttribute("u")]
		public LocalizedText IntroVoiceUrl;
        [JsonAttribute("b")]
		public LocalizedText Outro;
        [JsonAttribute("c")]
		public LocalizedText OutroVoiceUrl;
        [JsonAttribute("d")]
		public LocalizedText Description;

        [JsonAttribute("a")]
		public RaidLocationTypeId RaidLocationTypeIdAttacking;
        [JsonAttribute("o")]
		public RaidLocationTypeId RaidLocationTypeIdDefensive;

        [JsonAttribute("ab")]
		public RaidLocationStoryBonus AttackingLocationBonus;
        [JsonAttribute("db")]
		public RaidLocationStoryBonus DefensiveLocationBonus;

        [JsonAttribute("v")]
		public int RaidLocationLevel;

        /// <summary>
        /// GetCurrentStory treats a step as open once the player's MaxWonLevel plus one reaches
        /// StartLevel. For example, MaxWonLevel 4 opens a step with StartLevel 5 but not one with
        /// StartLevel 6.
        /// </summary>
        [JsonAttribute("l")]
		public int StartLevel;
        [JsonAttribute("lb")]
		public int? StartLevelB;

        [JsonAttribute("h")]
		public int Strength;
	}
}
