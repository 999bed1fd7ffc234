/*
 * Lists the available ticket types as TicketTypeContext rows, filled once in Initialize. Picking a
 * row starts ticket creation for that type.
 */
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;
using KayakoRestApi.Core.Tickets;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class SupportSelectionGroupContext : FormContext
	{
		public readonly Collection<TicketTypeContext> Items = new Collection<TicketTypeContext>();

		protected override void Initialize(UserReadContext user)
		{
			CanGoBack.Set(true);
			Items.Set(AppViewModel.KayakoSupport.TicketTypes);
		}
	}
}
