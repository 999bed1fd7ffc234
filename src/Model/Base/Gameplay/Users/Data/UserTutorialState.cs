/*
 * Serialized snapshot of one tutorial step and the action taken there.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Users.Data
{
	public class UserTutorialState
	{
		[JsonAttribute(".l")]
		public int StateId;

		[JsonAttribute(".i")]
		public UserTutorialId TutorialId;

		[JsonAttribute(".t")]
		public DateTime TrackingTime;

		[JsonAttribute(".s")]
		public string Step;

		[JsonAttribute(".f")]
		public UserTutorialAction Action;

		/// <summary>
		/// Derived from Action and skipped by the serializer; it is true both for exiting by skip
		/// and for exiting by completion.
		/// </summary>
		[JsonSkip]
		public bool IsCompleted
		{
			get { return Action == UserTutorialAction.ExitSkip || Action == UserTutorialAction.ExitComplete; }
		}
	}
}
