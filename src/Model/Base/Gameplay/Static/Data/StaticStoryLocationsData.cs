/*
 * Holds raid location stories and finds one step by story id and step id.
 */
using Assets.Model.Base.Gameplay.Raids.Data;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticStoryLocationsData
	{
		public List<RaidLocationStoryType> RaidLocationStoryTypes; 
		
		public RaidLocationStoryTypeStep GetStoryStep(int storyId, int stepId)
		{
			// SingleOrDefault throws if two stories share the id; a missing story gives null.
			var story = RaidLocationStoryTypes.SingleOrDefault(s => s.StoryId == storyId);
			if (story == null)
			{
				return null;
			}

			// The same rule holds for step ids within the story.
			return story.Steps.SingleOrDefault(s => s.StepId == stepId);
		}
	}
}
