using System.Collections.Generic;
using Assets.Model.Base;

namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    ///     Met when the player has the scene object that the states name in the order of a
    ///     SceneObjectEvent: the kind (SceneObjectTypeEnum), the type id and, optionally, whether
    ///     its construction or research must be still going (Started) or done (Finished)
    /// </summary>
    public class HasSceneObjectRequirement : IWizardRequirement
    {
        public bool Check(List<int> states)
        {
            if (states == null || states.Count < 2)
                return false;
            using (var user = AppModel.ReadUser())
            {
                var so = (SceneObjectTypeEnum) states[0] == SceneObjectTypeEnum.Technology
                    ? user.Technologies[states[1]]
                    : user.Sector.GetBuildingByType(states[1]);
                if (so == null)
                    return false;
                if (states.Count < 3)
                    return true;
                var state = so.ConstructionInfo.IsInProgress ? ProgressState.Started : ProgressState.Finished;
                return (ProgressState) states[2] == state;
            }
        }
    }
}
