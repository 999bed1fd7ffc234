/*
 * Routes a PressHandler's long-press, click, press and release events to commands looked up by
 * binding path. OnAwake subscribes to the handler, and Bind resolves a command for each non-empty
 * path. Each Do...Action invokes its command only while one is bound, so events that arrive before
 * Bind or after Unbind are dropped. OnDestroyed detaches the same four handlers.
 */
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Common.Buttons;
using Assets.Views.Common.Buttons;
using System;
using Assets.Model.Base.Common.Logging;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
	[AddComponentMenu("Braredex/Bindings/On Long Press Binding")]
	public class OnLongPressBinding : NguiBaseBinding
	{
		public PressHandler LongPressHandler;
		public BindingPath ClickPath;
		public BindingPath LongPressPath;
		public BindingPath PressPath;
		public BindingPath ReleasePath;

		protected Delegate LongPressCommand;
		protected Delegate ClickCommand;
		protected Delegate PressCommand;
		protected Delegate ReleaseCommand;

		protected override void RegisterPaths ()
		{
			this.RegisterPath (ref this.ClickPath);
			this.RegisterPath (ref this.LongPressPath);
			this.RegisterPath (ref this.PressPath);
			this.RegisterPath (ref this.ReleasePath);
		}

		protected override void OnAwake ()
		{
			// Unity's bool test is false for an unassigned or destroyed handler, and then nothing
			// is subscribed.
			if (!LongPressHandler) {
				return;
			}

			LongPressHandler.LongPressed += this.DoLongPressAction;
			// OnClicked is an NGUI EventDelegate list rather than a C# event, so it is added and
			// removed through EventDelegate.
			EventDelegate.Add (LongPressHandler.OnClicked, this.DoClickAction);
			LongPressHandler.Pressed += this.DoPressAction;
			LongPressHandler.Released += this.DoReleaseAction;
		}

		protected override void OnDestroyed ()
		{
			if (LongPressHandler != null) {
				LongPressHandler.LongPressed -= this.DoLongPressAction;
				EventDelegate.Remove (LongPressHandler.OnClicked, this.DoClickAction);
				LongPressHandler.Pressed -= this.DoPressAction;
				LongPressHandler.Released -= this.DoReleaseAction;
			}
		}

		protected override void Bind ()
		{
			// An empty path leaves that command as it was, which is null unless an earlier Bind
			// set it.
			if (!ClickPath.Empty) {
				ClickCommand = this.FindCommand (ClickPath);
			}
			if (!LongPressPath.Empty) {
				LongPressCommand = this.FindCommand (LongPressPath);
			}
			if (!PressPath.Empty) {
				PressCommand = this.FindCommand (PressPath);
			}
			if (!ReleasePath.Empty) {
				ReleaseCommand = this.FindCommand (ReleasePath);
			}
		}

		protected override void Unbind ()
		{
			ClickCommand = null;
			LongPressCommand = null;
			PressCommand = null;
			ReleaseCommand = null;
		}

		public void DoLongPressAction ()
		{
			if (LongPressCommand != null) {
				// DynamicInvoke is called with no arguments, so a command found for any path must
				// take no parameters or the call throws.
				LongPressCommand.DynamicInvoke();
			}
		}

		public void DoClickAction ()
		{
			if (ClickCommand != null) {
				ClickCommand.DynamicInvoke();
			}
		}

		private void DoPressAction ()
		{
			if (PressCommand != null) {
				PressCommand.DynamicInvoke();
			}
		}

		private void DoReleaseAction ()
		{
			if (ReleaseCommand != null) {
				ReleaseCommand.DynamicInvoke();
			}
		}
	}
}
