/*
 * Publishes the scroll state of a tree panel for other components to read. Each frame it copies
 * the UIPanel clip offset into CurrentOffset. Once the app model is active, it also fills
 * ElementCount with the largest Y in the tech or skill tree data chosen by TreeType.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using UnityEngine;

namespace Assets.ViewModel.Base.Controls
{
    public class TechTreeElementCount : MonoBehaviour {

        public float ElementCount;
        public float CurrentOffset;
        public string TreeType = "none";

        private UIPanel _panel;

        #region Unity Methods


        protected void Start() 
        {
            _panel = gameObject.GetComponent<UIPanel>();
        }

        protected void Update()
        {
            // Refreshed every frame from the panel found in Start, before ModelTest runs.
            CurrentOffset = _panel.clipOffset.y;
            ModelTest();
        }

        #endregion

        protected void ModelTest()
        {
            if (!AppModel.IsActive)
                return;

            // Scans only while the count is still 0 or below. After a positive result it is no
            // longer rescanned.
            if (ElementCount > 0)
                return;


            // Keeps the largest row index, so elements at Y 2, 7 and 4 give 7. A TreeType other
            // than these two leaves the count at 0, and the check repeats every frame.
            if (TreeType == "TechTree")
            {
                foreach (TreeElement it in StaticData.Current.TechnologyTreeData)
                {
                    if (it.Y > ElementCount)
                        ElementCount = it.Y;
                }
            }

            if (TreeType == "SkillTree")
            {

                foreach (TreeElement it in StaticData.Current.SkillTreeData)
                {
                    if (it.Y > ElementCount)
                        ElementCount = it.Y;
                }
            }

        }
    }
}
