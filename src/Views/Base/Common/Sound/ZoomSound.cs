/*
 * Plays the attached AudioSource on a zoom callback when the zoom differs from the last played
 * zoom by over 0.01 and the clip isn't already playing.
 */
using Assets.Views.Base.Common.Cameras;
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Sound
{
	public class ZoomSound : MonoBehaviour
	{
		protected AudioSource Sound;
		protected float LastZoom;

		public void Awake()
		{
			this.Sound = base.gameObject.GetComponent<AudioSource>();
		}

		public void OnCameraZoomed(ZoomCamera zoom)
		{
			if (this.Sound != null && !this.Sound.isPlaying &&
				Math.Abs(zoom.Zoom - this.LastZoom) > 0.01)
			{
				this.LastZoom = zoom.Zoom;
                this.Sound.Play();
            }
		}
	}
}
