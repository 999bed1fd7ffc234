/*
 * Form over ClanBoardGlobalEventsDetailsFormContext whose Type returns
 * FormType.ClanBoardGlobalEventDetailsForm, spelled with Event rather than Events.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans.ClanBoard;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class ClanBoardGlobalEventsDetailsForm : Form<ClanBoardGlobalEventsDetailsFormContext>
  {
    public override FormType Type { get { return FormType.ClanBoardGlobalEventDetailsForm; } }
  }
}
