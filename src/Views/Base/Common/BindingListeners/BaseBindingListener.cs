/*
 * Base MonoBehaviour that calls a subclass's OnChange when a chosen source changes: a binding's
 * processed value, a localizer update, a layout reposition, or a widget's size or position change.
 * Start subscribes, and when at least one enabled source exists it runs OnStart and then OnChange
 * once. OnDestroy unsubscribes.
 */
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Layouts;

using UnityEngine;

namespace Assets.Views.Base.Common.BindingListeners
{
	public abstract class BaseBindingListener : MonoBehaviour
	{
		public NguiBaseBinding Binding;

		public UILocalize Localizer;

		public BaseLayout Layout;

		public UIRect Widget;

		protected abstract void OnChange();

		protected virtual bool EnableBindingProcessing
		{
			get
			{
				return true;
			}
		}

		protected virtual bool EnableLocalizerProcessing
		{
			get
			{
				return true;
			}
		}

		protected virtual bool EnableLayoutProcessing
		{
			get
			{
				return true;
			}
		}

		protected virtual bool EnableWidgetProcessing
		{
			get
			{
				return true;
			}
		}

		protected void Start()
		{
			// Auto-lookup runs only when no source was assigned. If the binding lookup finds
			// nothing, the localizer lookup runs and clears this flag even when it also finds
			// nothing, so the layout and widget lookups are then skipped.
			var enableAutomaticWidgetProc = true;
			if (EnableBindingProcessing)
			{
				if (!Binding && !Layout && !Localizer && !Widget)
				{
					Binding = GetComponent<NguiBaseBinding>();
				}

				if (Binding)
				{
					Binding.OnBindingValueProcessed += OnChange;
					enableAutomaticWidgetProc = false;
				}
			}

			if (EnableLocalizerProcessing)
			{
				if (!Binding && !Layout && !Localizer && !Widget && enableAutomaticWidgetProc)
				{
					Localizer = GetComponent<UILocalize>();
					enableAutomaticWidgetProc = false;
				}
				if (Localizer)
				{
					Localizer.OnLocalized += OnChange;
				}
			}

			if (EnableLayoutProcessing)
			{
				if (!Binding && !Layout && !Localizer && !Widget && enableAutomaticWidgetProc)
				{
					Layout = GetComponent<BaseLayout>();
					enableAutomaticWidgetProc = false;
				}
				if (Layout)
				{
					Layout.OnRepostion += OnChange;
				}
			}

			if (EnableWidgetProcessing)
			{
				if (!Binding && !Layout && !Localizer && !Widget && enableAutomaticWidgetProc)
				{
					Widget = GetComponent<UIWidget>();
				}
				if (Widget)
				{
					Widget.OnSizeChanged += OnChange;
					Widget.OnPositionChanged += OnChange;
				}
			}

			// Because && binds tighter than ||, this is true when any enabled source is present.
			if (EnableBindingProcessing && Binding || (EnableLocalizerProcessing && Localizer || (EnableLayoutProcessing && Layout || (EnableWidgetProcessing && Widget))))
			{
				OnStart();
				OnChange();
			}
		}

		protected void OnDestroy()
		{
			if (Binding)
			{
				Binding.OnBindingValueProcessed -= OnChange;
			}
			if (Localizer)
			{
				Localizer.OnLocalized -= OnChange;
			}
			if (Layout)
			{
				Layout.OnRepostion -= OnChange;
			}
			if (Widget)
			{
				Widget.OnSizeChanged -= OnChange;
				Widget.OnPositionChanged -= OnChange;
			}
		}

		protected virtual void OnStart()
		{
		}

		/// <summary>
		/// Lets OnChange be triggered by hand from the component's context menu in the Unity
		/// editor.
		/// </summary>
		[ContextMenu("Reset")]
		public void Do()
		{
			OnChange();
		}
	}

	public abstract class BaseBindingListener<T> : BaseBindingListener where T : Component
	{
		/// <summary>
		/// The component the subclass acts on in OnChange; it is separate from the event sources
		/// above.
		/// </summary>
		public T TargetObject;
	}
}
