/*
 * Gives a type one initialisation hook, InstantiateInit, with no arguments.
 */
namespace Assets.Views.Common.Utils
{
    public interface IInstantiateInitable
    {
        void InstantiateInit();
    }
}
