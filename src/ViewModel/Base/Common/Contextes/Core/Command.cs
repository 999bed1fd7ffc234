/*
 * Command delegates for actions that take no argument, one object or two objects.
 */
namespace Assets.ViewModel.Base.Common.Contextes.Core {
    public delegate void Command();
    public delegate void CommandArg(object arg0);
    public delegate void CommandArgs(object arg0, object arg1);
}
