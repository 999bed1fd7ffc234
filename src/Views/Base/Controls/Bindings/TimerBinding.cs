/*
 * Binds a Timer component to view-model values: a seconds count, a simulate-time flag, a
 * visibility flag and an optional timeout command. Bind subscribes to each property that is found
 * and then calls all three setters once, so the timer takes the current values at bind time. Each
 * setter does nothing while its property or the timer is missing. When the timer times out,
 * OnTimeout invokes the command found at bind time.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.Controls.Bindings
{
    [AddComponentMenu("NGUI/NData/Timer Binding")]
	[RequireComponent(typeof (Timer))]
    public class TimerBinding : NguiBaseBinding
	{
		#region Fields

		public Timer TimerReceiver;

		public BindingPath Path;
		public BindingPath SimulateTimePath;

		/// <summary>
		/// <c>Action</c> delegate. Invokes on timeout.
		/// </summary>	
		public BindingPath TimeOutCallback;

		public BindingPath IsVisiblePath;
		
		private Property<double> _seconds;
		private Property<bool> _simulateTime;
		/// <summary>
		/// Holds the command found for TimeOutCallback; OnTimeout invokes it with no arguments.
		/// </summary>
		private Delegate _timeoutCallback;
		private Property<bool> _isVisible;

		#endregion

		#region Overrides

		protected override void OnAwake()
		{
			if (TimerReceiver == null)
            {
                TimerReceiver = gameObject.GetComponent<Timer>();
            }
		}

		/// <summary>
		/// No base call; all four paths, including Path, are registered here.
		/// </summary>
		protected override void RegisterPaths()
		{
			RegisterPath( ref Path );
			RegisterPath(ref SimulateTimePath);
			RegisterPath( ref TimeOutCallback );
			RegisterPath( ref IsVisiblePath );
		}

		protected override void Unbind()
		{
			base.Unbind();
			
			Unsubscribe( ref _seconds );
			Unsubscribe( ref _simulateTime );
			Unsubscribe( ref _isVisible );

			if( TimerReceiver != null )
			{
				// Detaches the timeout hook even when Bind never attached it.
				TimerReceiver.TimeoutCallback -= OnTimeout;
			}
		}

		protected override void Bind()
		{
			// Unlike the other paths, Path is looked up without an Empty check.
			_seconds = FindProperty<double>( Path );
			if( _seconds != null )
			{
				_seconds.OnChange += OnChangeSeconds;
			}

			if (!SimulateTimePath.Empty)
			{
				_simulateTime = FindProperty<bool>(SimulateTimePath);

				if (_simulateTime != null)
				{
					_simulateTime.OnChange += OnChangeSimulateTime;
				}
			}

			if( !TimeOutCallback.Empty )
			{
				_timeoutCallback = FindCommand( TimeOutCallback );
				// The hook is attached even if FindCommand returned null; OnTimeout then does
				// nothing.
				if( TimerReceiver != null )
				{
					TimerReceiver.TimeoutCallback += OnTimeout;
				}
			}

			if( !IsVisiblePath.Empty )
			{
				_isVisible = FindProperty<bool>( IsVisiblePath );
				if( _isVisible != null )
				{
					_isVisible.OnChange += OnChangeVisibility;
				}
			}

			// Pushes current values right away, because the OnChange events fire only on later
			// changes.
			OnChangeSeconds();
			OnChangeSimulateTime();
			OnChangeVisibility();
		}

		#endregion

		#region Methods

		protected void OnChangeSeconds()
		{
			if( _seconds == null || TimerReceiver == null )
			{
				return;
			}

			TimerReceiver.TimeInSeconds = _seconds.Value;
		}

		protected void OnChangeSimulateTime()
		{
			if (_simulateTime == null || TimerReceiver == null)
			{
				return;
			}

			TimerReceiver.SimulateTime = _simulateTime.Value;
		}

		protected void OnChangeVisibility()
		{
			if( _isVisible == null || TimerReceiver == null )
			{
				return;
			}

			// DontShow is the opposite of IsVisible, so a visible timer is shown.
			TimerReceiver.DontShow = !_isVisible.Value;
		}
		
		private void OnTimeout()
		{
			if( _timeoutCallback != null )
			{
				_timeoutCallback.DynamicInvoke();
			}
		}

		#endregion
    }
}
