/*
 * Makes the name-based method reference concrete and serializable for GameObject targets; both
 * constructors pass straight to the base.
 */
using Assets.Views.Base.Common.Binding2.Core;
using Assets.Views.Base.Common.Binding2.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.Core
{
	[System.Serializable]
	public class GameObjectMethodReference : MethodReferenceOf<GameObject>
    {
		public GameObjectMethodReference ()
		{
		}

		public GameObjectMethodReference(GameObject component, string field)
            : base(component, field)
		{
		}
	}
}
