using System.Collections;

using UnityEngine;

namespace Assets.Views.Common.BindingListeners
{
	/// <summary>
	/// Resets UIScrollView.
	/// 
	/// Использовать там, где появляются проблемы у UIScrollView несрабатывания BindScrollView из-за бинда после того, как мы скинули позицию у ScrollView
	/// </summary>
	public class ScrollViewDelayUpdater : MonoBehaviour
	{
		public UIScrollView ScrollView;

		/// <summary>
		/// Frames to wait before ResetPosition, so bound content can be built before the reset.
		/// </summary>
		public int UpdateDelay = 2;

		/// <summary>
		/// Frames to wait after the reset before reading sizes to pad the empty widget.
		/// </summary>
		public int HeightUpdateDelay = 4;

		public UIWidget Container;

		public UIWidget EmptyWidget;

		public bool SubscibeOnContainerChanges;

		private bool _coroutineInited;

		protected void OnEnable()
		{
			if (ScrollView == null)
			{
				return;
			}

			if (Container != null && EmptyWidget != null && SubscibeOnContainerChanges)
			{
				// In this mode each container resize can start the update; OnDisable removes the
				// handler, so the pair must stay matched.
				Container.OnSizeChanged += InitCoroutine;
			}
			else
			{
				InitCoroutine();
			}
		}

		protected void OnDisable()
		{
			_coroutineInited = false;

			if (Container != null && EmptyWidget != null && SubscibeOnContainerChanges)
			{
				Container.OnSizeChanged -= InitCoroutine;
			}
		}

		private void InitCoroutine()
		{
			// Stops a second coroutine while one is running, because repeated resizes would
			// otherwise start several.
			if (_coroutineInited)
			{
				return;
			}

			_coroutineInited = true;
			StartCoroutine(UpdateScrollView());
		}

		private IEnumerator UpdateScrollView()
		{
			for (var i = 0; i < UpdateDelay; i++)
			{
				yield return null;
			}

			ScrollView.ResetPosition();

			// Without an empty widget the flag stays set until OnDisable, so the update runs once
			// per enable.
			if (EmptyWidget == null)
			{
				yield break;
			}

			for (var i = 0; i < HeightUpdateDelay; i++)
			{
				yield return null;
			}

			// Cleared before the height check so the next change can run even when no padding is
			// needed.
			_coroutineInited = false;

			var targetHeight = ScrollView.panel.GetViewSize();

			// Example: a view 600 high with a container 450 high gives 150 extra for the empty
			// widget. A missing container counts as 0.
			var heightDiff = targetHeight.y - (Container ? Container.height : 0);

			// Content already taller than the view needs no padding.
			if (heightDiff < 0)
			{
				yield break;
			}

			if (EmptyWidget != null)
			{
				var height = EmptyWidget.height + heightDiff;

				// The width is fixed at 2, and the height is the old height plus the gap,
				// truncated to an integer.
				EmptyWidget.SetDimensions(2, (int)height);
			}
		}
	}
}
