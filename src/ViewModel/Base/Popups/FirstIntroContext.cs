/*
 * Intro form that, when a new game is requested, turns on the progress indicator and hands control
 * to the caller's Continue action. Without that action the request does nothing, and ProgressValue
 * and ProgressText are not set here.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups
{
	public class FirstIntroContext : FormContext<FirstIntroContext.State>
	{
		public class State
		{
			public Action Continue;
		}
		
		public readonly BoolProperty ShowProgress = new BoolProperty();
		public readonly FloatProperty ProgressValue = new FloatProperty();
		public readonly StringProperty ProgressText = new StringProperty();

		public void OnNewGame()
		{
			if (CurrentState.Continue != null)
			{
				ShowProgress.Set(true);
				CurrentState.Continue();
			}
		}

		public void OnOpenLoginPopup()
		{
		}
	}
}
