/*
 * Form view over PromoQuestsContext; Type always returns FormType.PromoQuestsForm, and nothing
 * else is added.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.PromoQuests;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class PromoQuestsForm : Form<PromoQuestsContext>
  {
    public override FormType Type { get { return FormType.PromoQuestsForm; } }
  }
}
