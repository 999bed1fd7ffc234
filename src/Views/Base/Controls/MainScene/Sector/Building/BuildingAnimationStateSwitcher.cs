/*
 * Activates the object for a building state and hides the others. States and StateIdentifiers are
 * parallel lists matched by index, and Awake hides every state object.
 */
using System.Collections.Generic;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    public class BuildingAnimationStateSwitcher : MonoBehaviour
    {
        public List<GameObject> States;
        public List<SectorBuildingInfoContext.BuildingState> StateIdentifiers;

        public void Awake()
        {
            if (States != null)
                foreach (var state in States)
                {
                    state.SetActive(false);
                }
        }

        public virtual void SetState(SectorBuildingInfoContext.BuildingState value)
        {
            // Unknown states are ignored, and a state already active in the hierarchy is left as
            // it is.
            if (!StateIdentifiers.Contains(value)) return;

            var index = StateIdentifiers.IndexOf(value);
            if (States[index].activeInHierarchy) return;

            for (var i = 0; i < States.Count; i++)
            {
                States[i].SetActive(false);
            }

            States[index].SetActive(true);
        }
    }
}
