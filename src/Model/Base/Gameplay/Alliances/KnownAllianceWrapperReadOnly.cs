/*
 * Provides read-only lookups over an alliance's known-alliance data, which InitImpl binds once
 * from the game data's updatable object. Both lookups return the first match, or null when no
 * entry matches.
 */
using System.Linq;
using Assets.Model.Base.Gameplay.Alliances.Data;

namespace Assets.Model.Base.Gameplay.Alliances
{
	public abstract class KnownAllianceWrapperReadOnly : IAllianceWrapper
	{
		protected KnownAllianceData KnownData;

		void IAllianceWrapper.InitImpl(UserAllianceData userAlliance, Alliance alliance)
		{
			KnownData = alliance.GameData.KnownAllianceData.MustBeUpdatable();
		}

		public KnownAlliance this[long id]
		{
			get
			{
				return KnownData.KnownAlliances.FirstOrDefault(a => a.AllianceId == id);
			}
		}

		public KnownAllianceRequest GetRequest(long id)
		{
			return KnownData.KnownAllianceRequests.FirstOrDefault(a => a.FromAllianceId == id);
		}
	}
}
