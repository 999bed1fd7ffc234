/*
 * Runs the bound command when two clicks come less than Duration milliseconds apart.
 */
namespace Assets.Views.Common.Binding.Commands
{
    using System;
    using UnityEngine;

    [Obsolete("Not used", true)]
    [System.Serializable]
    [AddComponentMenu("NGUI/NData/OnDoubleClick Binding")]
    public class NguiOnDoubleClickBinding : NguiCommandBinding
    {
        private float _tappedTime;

        public float Duration = 400.0f;

        public void OnClick()
        {
            // Clicks at 10.0 s and 10.3 s give 300 ms, under the default 400, so the command runs;
            // the stamp updates on every click.
            float diff = (Time.realtimeSinceStartup - _tappedTime) * 1000;

            if (diff < Duration)
            {
                InvokeCommand();
            }

            _tappedTime = Time.realtimeSinceStartup;
        }
    }
}
