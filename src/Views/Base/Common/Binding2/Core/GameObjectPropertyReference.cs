/*
 * A concrete serializable property reference for GameObject targets; its constructors forward
 * unchanged to PropertyReferenceOf.
 */
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.Core
{
	[System.Serializable]
	public class GameObjectPropertyReference : PropertyReferenceOf<GameObject>
    {
		public GameObjectPropertyReference ()
		{
		}

		public GameObjectPropertyReference(GameObject component, string field)
            : base(component, field)
		{
		}
	}
}
