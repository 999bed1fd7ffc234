using UnityEngine;

namespace Assets.Views.Base.Wizard2.UI
{
    /// <summary>
    /// Keeps a tutorial marker over its target on the sector, as the target moves.
    /// </summary>
    public class WizardViewSectorMove : MonoBehaviour
    {
        public GameObject Target;

        protected void LateUpdate()
        {
            if (Target != null)
                transform.position = Target.transform.position;
        }
    }
}
