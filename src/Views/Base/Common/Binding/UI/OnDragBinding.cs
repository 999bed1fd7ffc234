/*
 * Adds a drag command to the long-press binding. When the inherited handler is a DragHandler, each
 * Draged event invokes the command bound from DragPath. The drag delta is not passed on to that
 * command. Paths are registered and commands bound after the base class does its own, and Unbind
 * clears the command so later drags do nothing.
 */
using System;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Buttons;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
	[AddComponentMenu("Braredex/Bindings/On Drag Binding")]
	[System.ObsoleteAttribute("Not used", true)]
	public class OnDragBinding : OnLongPressBinding
	{
		private static readonly ILog Log = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);
		public BindingPath DragPath;
		protected Delegate DragCommand;

		private DragHandler _dragHandler;

		protected override void RegisterPaths ()
		{
			base.RegisterPaths ();
			this.RegisterPath (ref this.DragPath);
		}

		protected override void OnAwake ()
		{
			base.OnAwake ();
			// The as-cast gives null when LongPressHandler is unset or is another handler type.
			// The component then only logs a warning and keeps the base click, press and
			// long-press behaviour.
			_dragHandler = LongPressHandler as DragHandler;
			
			if (_dragHandler == null) {
				Log.Warn ("DragHandler not found");
				return;
			}

			_dragHandler.Draged += this.DoDragAction;
		}

		protected override void OnDestroyed ()
		{
			base.OnDestroyed ();
			if (_dragHandler != null) {
				_dragHandler.Draged -= this.DoDragAction;
			}
		}

		protected override void Bind ()
		{
			base.Bind ();
			if (!DragPath.Empty) {
				DragCommand = this.FindCommand (DragPath);
			}
		}

		protected override void Unbind ()
		{
			base.Unbind ();
			DragCommand = null;
		}

		public void DoDragAction (Vector2 delta)
		{
			if (DragCommand != null) {
				DragCommand.DynamicInvoke();
			}
		}
	}
}
