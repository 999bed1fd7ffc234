using UnityEngine;

namespace Assets.Views.Base.Wizard2.UI
{
    /// <summary>
    /// Marks the root of a tutorial marker placed on a sector building, so the sector adds the
    /// marker only once.
    /// </summary>
    public class WizardViewActivity : MonoBehaviour
    {
    }
}
