using UnityEngine;

namespace Assets.Views.Common.Misc
{
	/// <summary>
	/// This script allows to set a render queue for a material.
	/// </summary>

	[AddComponentMenu("Effects/SetRenderQueue")]
	[RequireComponent(typeof (Renderer))]
	public class SetRenderQueue : MonoBehaviour
	{
		public int[] queues;
		public int queue = 1;

		protected void Start ()
		{
			// A null queues array skips everything, including the single queue value.
			if (!GetComponent<Renderer>() || !GetComponent<Renderer>().sharedMaterial || queues == null) return;

			// The first material gets queue, then entries in queues override per index up to the
			// shorter array. Shared materials affect every renderer using them.
			GetComponent<Renderer>().sharedMaterial.renderQueue = queue;

			for (int i = 0; i < queues.Length && i < GetComponent<Renderer>().sharedMaterials.Length; ++i)
				GetComponent<Renderer>().sharedMaterials[i].renderQueue = queues[i];
		}
	}
}
