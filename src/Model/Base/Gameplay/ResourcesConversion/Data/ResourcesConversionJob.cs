/*
 * A resource conversion job as sent by the server: its id, type, start and finish times, and the
 * resources it takes in and gives out. Update copies every field from another instance and then
 * queues the change event. CalcHash mixes all fields into one int.
 */
using System;

namespace Assets.Model.Base.Gameplay.ResourcesConversion.Data
{
	public class ResourcesConversionJob : IUpdatable<ResourcesConversionJob>
	{
		[Json.JsonAttribute("i")]
		public long Id;

		[Json.JsonAttribute("t")]
		public int TypeId;

		[Json.JsonAttribute("s")]
		public DateTime? ConversionStartTime;

		[Json.JsonAttribute("f")]
		public DateTime? ConversionFinishTime;

		[Json.JsonAttribute("c")]
		public Common.Resources InResources;

		[Json.JsonAttribute("o")]
		public Common.Resources OutResources;

		/// <summary>
		/// Overwrites every field and queues ResourcesConversionJobChanged on every call, even when
		/// no value changed. The two Resources fields take other's instances.
		/// </summary>
		public void Update(UserEditContext user, ResourcesConversionJob other)
		{
			Id = other.Id;
			TypeId = other.TypeId;
			ConversionStartTime = other.ConversionStartTime;
			ConversionFinishTime = other.ConversionFinishTime;
			InResources = other.InResources;
			OutResources = other.OutResources;

			user.ResourcesConversion.ResourcesConversionJobChanged.Enqueue();
		}

		public int CalcHash()
		{
			var hash = Id.GetHashCode();
			// Multiply by 397 and XOR in the next field, so field order matters. A null field adds
			// 0.
			hash = (hash * 397) ^ TypeId;
			hash = (hash * 397) ^ (ConversionStartTime != null ? ConversionStartTime.GetHashCode() : 0);
			hash = (hash * 397) ^ (ConversionFinishTime != null ? ConversionFinishTime.GetHashCode() : 0);
			hash = (hash * 397) ^ (InResources != null ? InResources.GetHashCode() : 0);
			hash = (hash * 397) ^ (OutResources != null ? OutResources.GetHashCode() : 0);
			return hash;
		}
	}
}
