namespace Assets.ViewModel.Base.Forms.Hero
{
	/// <summary>
	/// Trigger indices of the hero picture's animator: standing and talking.
	/// </summary>
	public static class HeroAnimTrigger
	{
		public const int Idle = 0;
		public const int Talk = 1;
	}
}
