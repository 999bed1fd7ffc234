/*
 * Raid story description read from JSON: its name, starting location level, steps and location
 * types, with lookups by step id.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Json;

namespace Assets.Model.Base.Gameplay.Raids.Data
{
    public class RaidLocationStoryType
    {
        [Json("i")] public int StoryId;
        [Json("n")] public LocalizedText StoryName;
        [Json("l")] public int StoryStartLocationLevel;
        [Json("s")] public List<RaidLocationStoryTypeStep> Steps;
        [Json("r")] public List<RaidLocationType> RaidLocationTypes;

        public RaidLocationStoryTypeStep GetStep(int stepId)
        {
            // Returns null when no step has the id; a null Steps list makes FirstOrDefault throw.
            return Steps.FirstOrDefault(s => s.StepId == stepId);
        }

        public RaidLocationStoryTypeStep GetNextStep(int lastStepId)
        {
            // Takes the first step in list order whose id is larger. Example: ids [1, 2, 3] with a
            // last step of 1 give 2, but ids [3, 2] give 3.
            return Steps.FirstOrDefault(s => s.StepId > lastStepId);
        }
    }
}
