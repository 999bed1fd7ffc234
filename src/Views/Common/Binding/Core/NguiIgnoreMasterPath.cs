/*
 * Tells bindings on the same object how many of the nearest master paths to skip.
 */
using UnityEngine;

namespace Assets.Views.Common.Binding.Core
{
    public class NguiIgnoreMasterPath : MonoBehaviour
    {
        public int IgnoreCount = 1;
    }
}
