namespace Assets.Model.Base.Gameplay.Quests.Data {
	/// <summary>
	/// The gaps leave room between states. The order New, Upcoming, InProgress, Completed matches
	/// numeric order.
	/// </summary>
	public enum QuestStateId
	{
		New = 0,
		Upcoming = 3,
		InProgress = 5,
		Completed = 9,
		/// <summary>
		/// A new quest is the one a player may start.
		/// </summary>
		Available = New,
	}
}
