/*
 * Holds one promotion quest step as a bindable string; PromoQuestsContext creates one per text
 * step, sets it through SetText and adds it to Steps.
 */
using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.PromoQuests
{
	public class PromoStepItemContext : RefreshableContext
	{
		#region fields

		public readonly StringProperty StepText = new StringProperty();

		#endregion

		#region public methods

		public void SetText(string stepText)
		{
		    StepText.Set(stepText);
		}

		#endregion
	}
}
