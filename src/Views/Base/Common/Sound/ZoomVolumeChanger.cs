/*
 * Sets the attached AudioSource's volume from camera zoom, full at MinZoom and falling linearly to
 * MinVolume at MaxZoom.
 */
using Assets.Views.Base.Common.Cameras;
using UnityEngine;

namespace Assets.Views.Base.Common.Sound
{
	public class ZoomVolumeChanger : MonoBehaviour
	{
		public float MinVolume = 0.2f;

		protected AudioSource Source;

		public void Awake()
		{
			this.Source = base.GetComponent<AudioSource>();
		}

		public void OnCameraZoomed(ZoomCamera zoom)
		{
			if (this.Source == null)return;

			// E.g. zoom halfway, MinVolume 0.2: 0.5 * 0.8 + 0.2 = 0.6.
			this.Source.volume = (1.0f - ((zoom.Zoom - zoom.MinZoom)/(zoom.MaxZoom - zoom.MinZoom))) * (1.0f - MinVolume) + MinVolume;
		}
	}
}
