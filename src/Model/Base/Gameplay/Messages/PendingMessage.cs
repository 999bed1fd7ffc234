/*
 * Queued message entry: its type plus optional quest, rating score and league values.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Messages
{
	public class PendingMessage
	{
		public PendingMessageType Type;

		public int? QuestPrototypeId;

		public long? RatingUserScore;

		public int? RatingUserLeague;
	}
}
