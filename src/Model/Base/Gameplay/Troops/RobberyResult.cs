/*
 * Robbery outcome: a status and resources read from JSON.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Troops
{
	public class RobberyResult
	{
		[JsonAttribute("s")]
		public RobberyStatus Status;
		[JsonAttribute("r")]
		public Resources Resources;
		/// <summary>
		/// Marked JsonSkip, so it is never read from or written to JSON.
		/// </summary>
		[JsonSkip]
		public Resources ReallyRobbedResources;
	}
}
