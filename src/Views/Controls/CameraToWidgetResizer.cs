using System;
using System.Collections;
using Assets.Views.Common.Animations;
using UnityEngine;

namespace Assets.Views.Controls
{
	/// <summary>
	/// Positions a camera's rect and dimensions according to a widget's position.
	/// </summary>
	///
	/// <seealso cref="IAnimationFormHandler"/>
	public class CameraToWidgetResizer : MonoBehaviour, IAnimationFormHandler
	{
		#region Types

		/// <summary>
		/// Point execution
		/// </summary>
		public enum ExecuteOn
		{
			OnAwake,
			OnStart,
			OnEnable,
			OnUpdate,
			OnLateUpdate,
			WaitForEndOfFrameOnStart,
			WaitForEndOfFrameOnEnable,
			Custom
		}

		#endregion

		#region Fields

		/// <summary>
		/// Camera which viewport should be changed.
		/// </summary>
		public Camera Camera;

		/// <summary>
		/// Widget witch rect should bi used in Execute method
		/// </summary>
		public UIRect CropRect;

		/// <summary>
		/// Anchor of panel witch bound should be used in Execute method
		/// </summary>
		public UIRect RootRect;

		/// <summary>
		/// Defines when script execution should happen. Default: Custom
		/// </summary>
		public ExecuteOn Execute = ExecuteOn.Custom;

		/// <summary>
		/// If set to trye - script calculates camera size to correct scale changes. Default: true
		/// </summary>
		public bool CompensateScale = true;

		/// <summary>
		/// Widget which UpdateAnchors() method should bet invoked. Optional.
		/// </summary>
		public UIWidget ResetWidgetAfterExecution;

		/// <summary>
		/// Occurs when Execute method is invoked
		/// </summary>
		public event Action OnExecute;

		#endregion

		#region Methods

		/// <summary>
		/// Main execution function.
		/// </summary>
		[ContextMenu("Execute")]
		public void Exec()
		{
			if( !CropRect )
			{
				return;
			}

			if( !RootRect )
			{
				// Falls back to the panel at the root of the crop widget.
				RootRect = CropRect.root.GetComponent<UIPanel>();
			}

			var uiCamera = Camera.GetComponent<UICamera>();
			if( uiCamera )
			{
				// Re-enables input on the camera, which StartAnimation or other code may have left
				// off.
				uiCamera.enabled = true;
			}

			// Panel
			// UIPanel Clipping Rect
			float panelWorldY0 = RootRect.worldCorners[0].y;
			float panelWorldY1 = RootRect.worldCorners[1].y;
			float panelWorldHeight = panelWorldY1 - panelWorldY0;

			// Cropper
			// UIWidget Clipping Rect
			float rectWorldY0 = CropRect.worldCorners[0].y;
			float rectWorldY1 = CropRect.worldCorners[1].y;
			float rectWorldHeight = rectWorldY1 - rectWorldY0;

			// Calculate 'Viewport.Rect'
			// The script puts camera on Widget
			float cameraBottomMargin = rectWorldY0 - panelWorldY0;

			// Convert camera ('World') vertical margin to Percentage of the Panel Height
			float percentFromPanelHeight = cameraBottomMargin/panelWorldHeight;
			// Height of the crop rect
			float percentCameraHeight = rectWorldHeight/panelWorldHeight;

			// Forced orthographic because orthographicSize below is only used by an orthographic
			// camera.
			Camera.orthographic = true;
			Camera.rect = new Rect(0, percentFromPanelHeight, 1, percentCameraHeight);

			if( CompensateScale )
			{
				var camRect = Camera.rect;
				// A rect past the screen bottom or top is cut off, so the size is shrunk by the
				// overflow to keep the scale; e.g. y -0.1, height 0.5 gives size 0.4.
				bool needBottomCompensation = camRect.y < 0;
				bool needTopCompensation = camRect.y + camRect.height > 1;

				float compensateVal = 0;
				if( needBottomCompensation )
				{
					compensateVal = Mathf.Abs( camRect.y );
				}
				else if( needTopCompensation )
				{
					compensateVal = (camRect.y + camRect.height) - 1f;
				}
				Camera.orthographicSize = percentCameraHeight - compensateVal;
			}

			if( ResetWidgetAfterExecution )
			{
				ResetWidgetAfterExecution.UpdateAnchors();
			}

			if( OnExecute != null )
			{
				OnExecute();
			}
		}

		protected virtual void Awake()
		{
			if( Execute == ExecuteOn.OnAwake )
			{
				Exec();
			}
		}

		protected virtual IEnumerator Start()
		{
			switch( Execute )
			{
				case ExecuteOn.WaitForEndOfFrameOnStart:
					yield return new WaitForEndOfFrame();
					Exec();
					break;
				case ExecuteOn.OnStart:
					Exec();
					break;
			}
		}

		protected virtual void OnEnable()
		{
			switch( Execute )
			{
				case ExecuteOn.OnEnable:
					Exec();
					break;
				case ExecuteOn.WaitForEndOfFrameOnEnable:
					// Started by name so StopCoroutine with the same name can stop it.
					StartCoroutine( "WaitForEndOfFrameOnEnable" );
					break;
			}
		}

		protected IEnumerator WaitForEndOfFrameOnEnable()
		{
			yield return new WaitForEndOfFrame();
			Exec();
		}

		protected void Update()
		{
			if( Execute == ExecuteOn.OnUpdate )
			{
				Exec();
			}
		}

		protected void LateUpdate()
		{
			if( Execute == ExecuteOn.OnLateUpdate )
			{
				Exec();
			}
		}

		#region IAnimationFormHandler

		public void StartAnimation()
		{
			// Hides the widget during the form animation; EndAnimation resizes first, then shows
			// it again.
			if( ResetWidgetAfterExecution )
			{
				ResetWidgetAfterExecution.alpha = 0;
			}
		}

		public void EndAnimation()
		{
			Exec();

			if( ResetWidgetAfterExecution )
			{
				ResetWidgetAfterExecution.alpha = 1;
			}
		}

		#endregion

		#endregion
	}
}
