/*
 * Identifies one part of a drawing by drawing type and part index. AllParts (-1) is kept out of
 * JSON.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Technologies
{
	public class DrawingPart
	{
		[JsonSkip] public const int AllParts = -1;

		[Json("t")] public int TypeId;
		[Json("p")] public int Part;

		public override int GetHashCode()
		{
			var hash = TypeId.GetHashCode();

			hash = (hash*397) ^ Part.GetHashCode();

			return hash;
		}
	}
}
