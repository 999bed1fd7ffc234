// Stand-in for the Unity engine: lets a component run in the editor (no effect in the player).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
