/*
 * Settable context whose Set also receives a UserReadContext; T is contravariant.
 */
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Common.Contextes {
    public interface ISettableContext2<in T> {
        void Set(UserReadContext user, T value);
    }
}
