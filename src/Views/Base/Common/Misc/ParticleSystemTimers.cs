/*
 * Coroutine Start turns the sibling particle system's emission off after DisableAfter seconds and
 * back on after ReEnable seconds.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
	[RequireComponent(typeof(ParticleSystem))]
	public class ParticleSystemTimers : MonoBehaviour {
	    public int DisableAfter;
	    public int ReEnable;
		ParticleSystem _ps;
		
		// Use this for initialization
		protected IEnumerator Start () 
		{
			
			_ps  = GetComponent<ParticleSystem>();
			// Repeats for the object's life while DisableAfter is positive; with zero, it passes
			// once and only the re-enable wait applies.
			do
			{
				if(DisableAfter > 0)
				{
					yield return new WaitForSeconds(DisableAfter);
					_ps.enableEmission = false;
				}
				
				if(ReEnable > 0)
				{
					yield return new WaitForSeconds(ReEnable);
					_ps.enableEmission = true;
				}
			}	
			while (DisableAfter > 0);
		}
	}
}
