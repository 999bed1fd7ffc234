using System.Collections;
using UnityEngine;

namespace Assets.Views.Common.Misc
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSystemTimers : MonoBehaviour
    {
        public int DisableAfter;
        public int ReEnable;

        private ParticleSystem _ps;

        /// <summary>
        /// Toggles emission in a cycle: off after DisableAfter seconds, then on again after
        /// ReEnable seconds.
        /// </summary>
        protected IEnumerator Start()
        {
            _ps = GetComponent<ParticleSystem>();
            do
            {
                if (DisableAfter > 0)
                {
                    yield return new WaitForSeconds(DisableAfter);
                    _ps.enableEmission = false;
                }
                if (ReEnable > 0)
                {
                    yield return new WaitForSeconds(ReEnable);
                    _ps.enableEmission = true;
                }
            } while (DisableAfter > 0);
        }
    }
}
