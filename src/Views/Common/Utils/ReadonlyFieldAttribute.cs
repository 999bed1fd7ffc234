/*
 * Marker property attribute with no data of its own.
 */
using UnityEngine;

namespace Assets.Views.Common.Utils
{
	public class ReadonlyFieldAttribute : PropertyAttribute {}
}
