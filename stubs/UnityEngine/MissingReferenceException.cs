// Stand-in for the Unity engine: thrown when a destroyed object is used.
using System;

namespace UnityEngine
{
	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message)
			: base(message)
		{
		}
	}
}
