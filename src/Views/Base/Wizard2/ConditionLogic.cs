/*
 * Chooses how conditions are combined: Or is 0 and the default, And is 1.
 */
namespace Assets.Views.Base.Wizard2
{
    public enum ConditionLogic
    {
        Or = 0,
        And = 1
    }
}
