/*
 * Per-user conversion state: the next job id and the job in progress, kept in step with server
 * data through Update and CalcHash.
 */
namespace Assets.Model.Base.Gameplay.ResourcesConversion.Data
{
	public class UserResourcesConversionData : IUpdatable<UserResourcesConversionData>
	{
		[Json.JsonAttribute("i")]
		public long NextJobId;

		[Json.JsonAttribute("c")]
		public ResourcesConversionJob CurrentJob;

		public void Update(UserEditContext user, UserResourcesConversionData other)
		{
			NextJobId = other.NextJobId;

			// The change event is queued here only when a job appears or disappears. Changes to an
			// existing job are handed on to UpdatableUtils.Update.
			if (CurrentJob == null && other.CurrentJob != null || CurrentJob != null && other.CurrentJob == null)
				user.ResourcesConversion.ResourcesConversionJobChanged.Enqueue();

			UpdatableUtils.Update(user, ref CurrentJob, other.CurrentJob);
		}

		public int CalcHash()
		{
			var hash = NextJobId.GetHashCode();
			hash = (hash * 397) ^ (CurrentJob != null ? CurrentJob.CalcHash() : 0);
			return hash;
		}
	}
}
