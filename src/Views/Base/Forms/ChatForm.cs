/*
 * Form view over ChatFormContext, identified as FormType.ChatForm by its Type override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Chat;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class ChatForm : Form<ChatFormContext>
  {
    public override FormType Type { get { return FormType.ChatForm; } }
  }
}
