/*
 * Holds three float values set in the inspector and has no behaviour of its own.
 */
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    public class AnimationTimeFixer : MonoBehaviour
    {
        public float StartTime;
        public float FinishTime;
        public float FinishDistance;

    }
}
