/*
 * When the behaviour starts, it takes the UIRoot from the same object if none was assigned, and
 * then asks AppView to update the screen settings.
 */
using Assets.Views.Common.Utils;

using UnityEngine;


namespace Assets.Views.Base.Common.Misc
{
    [RequireComponent(typeof(UIRoot))]
    public class UIRootTuner : InstantiateInitBehaviour
    {
        public UIRoot Root;
				
        protected override void OnStarting()
        {
            if (Root == null)
            {
                Root = GetComponent<UIRoot>();
            }
            if (Root != null)
            {
                AppView.UpdateScreenSettings();
            }
        }
    }
}
