/*
 * Declares one method that applies a state given as an integer.
 */
namespace Assets.Views.Common.Animations
{
    public interface IStateSetter
    {
        void SetState(int state);
    }
}
