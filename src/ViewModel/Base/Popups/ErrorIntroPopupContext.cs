/*
 * Stateless popup whose only action, OnClick, restarts the application through the view model.
 */
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Popups
{
	public class ErrorIntroPopupContext : PopupContext<ErrorIntroPopupContext.State>
	{
		public class State
		{
		}

		protected override void Set()
		{
			
		}

		public void OnClick()
		{
			AppViewModel.Restart();
		}
	}
}
