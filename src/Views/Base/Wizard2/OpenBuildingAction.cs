using Assets.Model.Base;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.BuildingInfo;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Opens the info form of the player's building of the given type; does nothing while the
    ///     sector has no such building
    /// </summary>
    public struct OpenBuildingAction : IWizardAction
    {
        public int BuildingId;

        public void Execute()
        {
            using (var user = AppModel.ReadUser())
            {
                var building = user.Sector.GetBuildingByType(BuildingId);
                if (building == null)
                    return;
                AppViewModel.Forms.OpenSync(FormType.BuildingInfoForm, new BuildingInfoContext.State(building));
            }
        }
    }
}
