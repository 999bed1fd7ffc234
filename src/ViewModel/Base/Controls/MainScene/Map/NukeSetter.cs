/*
 * Finds the first camera tagged MapCamera when enabled and takes its CameraNukeBinding. Each time
 * this object's renderer becomes visible, it asks that binding to start a sway at the object's
 * world position.
 */
using Assets.Views.Base.Common.Binding.UI;
using UnityEngine;

namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	public class NukeSetter : MonoBehaviour
	{
		private const string _mapCameraTag = "MapCamera";
		private CameraNukeBinding _cameraNukeBinding;
		private Camera cam;
		
		private void OnEnable ()
		{
			foreach (var camera in Camera.allCameras) {
				if (!camera.tag.Equals (_mapCameraTag)) {
					continue;
				}

				cam = camera;
				break;
			}
			// With no tagged camera, the binding stays null and OnBecameVisible does nothing.
			if (cam != null) {
				_cameraNukeBinding = cam.GetComponent<CameraNukeBinding> ();
			}
		}

		private void OnBecameVisible ()
		{
			if (_cameraNukeBinding != null) {
				_cameraNukeBinding.StartSway (this.gameObject.transform.position);
			}
		}
	}
}
