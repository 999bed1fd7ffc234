using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Linq;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector
{
	public class SectorSoundContext : RefreshableContext
	{
		public readonly BoolProperty FarmSoundEnabled = new BoolProperty(true);

		public readonly BoolProperty TownSoundEnabled = new BoolProperty(true);

		protected override void Subscribe(UserReadContext user)
		{
			// Building completions are the only event that triggers Refresh here.
			Subscriber.Enable(user.Sector.OnBuildingFinished);
		}

		protected override void Refresh(UserReadContext user)
		{
			// The argument 2 is passed as it stands; only whether the first result is non-null
			// matters.
			FarmSoundEnabled.Set(user.Sector.GetBuildings(BuildingTypeId.BuildingIdHousingEstate, 2).FirstOrDefault() != null);
		}
	}
}
