// Stand-in for the Unity engine: hides a field from the editor's inspector.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Event)]
	public sealed class HideInInspector : Attribute
	{
	}
}
