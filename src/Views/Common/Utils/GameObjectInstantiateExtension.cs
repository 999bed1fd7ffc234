using System;
using UnityEngine;

namespace Assets.Views.Common.Utils {
	public static class GameObjectInstantiateExtension {
		/// <summary>
		/// Instances the GameObject for thisObj. After Instantiate will be executed preInitCallback. After that Object will be init.
		/// </summary>
		/// <param name="thisObj">This object.</param>
		/// <param name="prefab">Prefab.</param>
		/// <param name="preInitCallback">Pre init callback.</param>
		public static GameObject InstantiateWithInit(this GameObject thisObj, GameObject prefab, Action<GameObject> preInitCallback = null) {
			// With no parent, the copy is not reparented and its layer is left unchanged. The
			// transform is still reset unless resetChild is false.
			return AddChildWithInit(thisObj, prefab, null, preInitCallback);
		}

		/// <summary>
		/// Instances and adds the GameObject as child. After Instantiate will be executed preInitCallback. Also object will be init with InstantiateController.
		/// </summary>
		/// <param name="thisObj">This object.</param>
		/// <param name="prefab">Prefab.</param>
		/// <param name="preInitCallback">Pre init callback.</param>
		/// <param name="resetChild">Reset child.</param>
		public static GameObject AddChildWithInit(this GameObject thisObj, GameObject prefab, Action<GameObject> preInitCallback = null, bool resetChild = true) {
			return AddChildWithInit(thisObj, prefab, thisObj, preInitCallback, resetChild);
		}

		private static GameObject AddChildWithInit(this GameObject thisObj, GameObject prefab, GameObject parent, Action<GameObject> preInitCallback = null, bool resetChild = true) {
			// A missing prefab is logged and returns null, while a failed Instantiate throws.
			if (!prefab) {
				Debug.LogError("Null refence!");
				return null;
			}
			var go = UnityEngine.Object.Instantiate(prefab) as GameObject;

			if (!go) {
				throw new NullReferenceException("Can't Instantiate!");
			}

			// Order matters: parent and layer, then the transform reset, then preInitCallback, and
			// InitAndClear last. This way the callback sees a placed object before pending objects
			// are initialised.
			if (parent) {
				go.transform.parent = parent.transform;
				go.SetLayer(parent.layer);
			}

			if (resetChild) {
				Transform t = go.transform;
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				t.localScale = Vector3.one;
			}

			if (preInitCallback != null) {
				preInitCallback(go);
			}

			InstantiateInitController.InitAndClear();

			return go;
		}

		/// <summary>
		/// Sets the layer on this object and, recursively, on every descendant.
		/// </summary>
		public static void SetLayer(this GameObject thisObj, int layer) {
			thisObj.layer = layer;
			foreach (Transform transform in thisObj.transform) {
				SetLayer(transform.gameObject, layer);
			}
		}
	}
}
