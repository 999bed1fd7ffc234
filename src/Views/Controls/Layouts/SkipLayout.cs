/*
 * Empty component with no members, holding no data or behaviour.
 */
using UnityEngine;

namespace Assets.Views.Controls.Layouts
{
    public class SkipLayout : MonoBehaviour
    {
        
    }
}
