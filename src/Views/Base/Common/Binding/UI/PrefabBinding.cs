/*
 * Lets a bound text value choose which Resources prefab is instantiated under a target object.
 * PrefabBinding passes each new string to PrefabLoader.ApplyPrefab. That method ignores an
 * unchanged path, destroys the child made from the old path, and then loads the new one. Awake
 * loads whatever PrefabLocation holds at start.
 */
using Assets.Model.Base.Common.Logging;
using Assets.Views.Common.Binding.UI.Text;
using System.Reflection;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
	[AddComponentMenu("Braredex/Binding/Prefab Binding")]
	public class PrefabBinding : NguiTextBinding
	{
		public PrefabLoader Target;

		protected override void ApplyNewValue (string newValue)
		{
			if (Target != null) {
				Target.ApplyPrefab (newValue);
			}
		}
	}

	public class PrefabLoader : MonoBehaviour
	{
		private static readonly ILog Log = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);
		public string PrefabLocation;
		public GameObject Target;

		private void Awake ()
		{
			LoadPrefab ();
		}

		public void ApplyPrefab (string prefabPath)
		{
			if (prefabPath == PrefabLocation) {
				return;
			}

			UnloadPrefab ();

			PrefabLocation = prefabPath;
			LoadPrefab ();
		}

		private void LoadPrefab ()
		{
			// A null or empty path means no prefab, so nothing is loaded.
			if (string.IsNullOrEmpty (PrefabLocation)) {
				return;
			}

			var prefab = Resources.Load (PrefabLocation) as GameObject;
			if (prefab == null) {
				Log.WarnFormat ("Prefab \"{0}\" doesn't exist", PrefabLocation);
				return;
			}
			// The asset is renamed to its path so the instantiated child's name contains the path,
			// which UnloadPrefab searches for.
			prefab.name = PrefabLocation;
			NGUITools.AddChild (Target, prefab);
		}

		private void UnloadPrefab ()
		{
			if (string.IsNullOrEmpty (PrefabLocation)) {
				return;
			}
			// Only the first child whose name contains the path is destroyed.
			foreach (Transform child in Target.transform) {
				if (child.name.Contains (PrefabLocation)) {
					Destroy (child.gameObject);
					break;
				}
			}
		}
	}
}
