/*
 * Keeps a camera slider scrolled to the bottom of a list. It moves the camera to the bottom edge
 * when the component is enabled, when a form animation ends, and a few frames after Start if form
 * animations are off. After a collection change it does so only if the camera is below the bottom
 * edge or within a set number of screen heights of it. The subscription to the bound collection
 * source is made in Start, moved by SetNewSettings and removed in OnDestroy.
 */
using System;
using System.Collections;
using Assets.Views.Common.Animations;
using Assets.Views.Base.Common.Binding.Collections;
using Assets.Views.Controls;
using UnityEngine;
using Assets.Views.Base.Common.Misc;

namespace Assets.Views.Base.Controls
{
	public class CameraDownSlider: MonoBehaviour, IAnimationFormHandler
	{
		#region Fields

		public CameraSlider Slider;
		public CollectionSourceBinding CollectionSourceBinding;
		/// <summary>
		/// Distance from the bottom, in camera heights, within which a collection change snaps the
		/// view back to the bottom.
		/// </summary>
		[Range(0, 10)]
		public float ScreensFromBottomToReset;

		#endregion

		#region Methods

		/// <summary>
		/// Replaces the constraint widget and the drag bounds. The item-change handler moves from
		/// the old collection source to the new one.
		/// </summary>
		public void SetNewSettings(CollectionSourceBinding source, UIWidget widget)
		{
			Slider.ConstraintWidget = widget;
			Slider.DraggableCamera.rootForBounds = widget.transform;

			CollectionSourceBinding.OnCollectionChange -= OnItemsChange;
			CollectionSourceBinding = source;
			CollectionSourceBinding.OnCollectionChange += OnItemsChange;
		}

		#endregion

		#region Event handlers

		protected IEnumerator Start()
		{
			// Without form animation, EndAnimation is never called, so the reset runs after three
			// frames here.
			if (!AppViewBase.Instance.EnableFormAnimation)
			{
				yield return null;
				yield return null;
				yield return null;
				Exec();
			}

			CollectionSourceBinding.OnCollectionChange += OnItemsChange;
		}

		protected void OnDestroy()
		{
			CollectionSourceBinding.OnCollectionChange -= OnItemsChange;
		}

		protected void OnEnable()
		{
			StartCoroutine("SliderCoroutine");
		}

		protected IEnumerator SliderCoroutine()
		{
			yield return new WaitForEndOfFrame();
			Exec();
		}

		private void OnItemsChange()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			// Waiting until frame end lets the new items lay out before the edges are measured.
			StartCoroutine( "OnChangeCoroutine" );
		}
		
		protected IEnumerator OnChangeCoroutine()
		{
			yield return new WaitForEndOfFrame();

			var camPos = Slider.CameraPosition;
			var bottom = Slider.BottomEdgeY;

			// With CameraHeight 2, ScreensFromBottomToReset 1.5 and bottom 0, a camera at y 2.5
			// gives 2.5 - 3 = -0.5 < 0, so the view resets.
			if( bottom > camPos.y || camPos.y - Slider.CameraHeight*ScreensFromBottomToReset < bottom )
			{
				Exec();
			}
		}
		
		[ContextMenu("Execute")]
		public void Exec()
		{
			if (Slider)
			{
				// A proportion of 1 places the camera at the bottom edge.
				Slider.MoveProportionally(1);
			}
		}

		public void StartAnimation()
		{
			// Nothing to do
		}

		public void EndAnimation()
		{
			Exec();
		}
		#endregion
	}
}
