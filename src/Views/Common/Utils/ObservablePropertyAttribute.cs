/*
 * Property attribute holding two callback name strings, PreEditCallback and EditedCallbackName.
 */
using UnityEngine;

namespace Assets.Views.Common.Utils
{
	public class ObservablePropertyAttribute : PropertyAttribute
	{
		public string PreEditCallback;
		public string EditedCallbackName;

	}
}
