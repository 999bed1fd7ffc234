/*
 * Name-keyed cache of binding targets: properties and command delegates are registered under a
 * name, and each TryGet returns whether that name was found.
 */
using System;

namespace Assets.ViewModel.Base.Common.Contextes.Core {
    public interface IBindingTargetCache {
        void RegisterProperty(string name, Property value);
        void RegisterCommand(string name, Delegate value);
        bool TryGetProperty(string name, out Property value);
        bool TryGetCommand(string name, out Delegate value);
    }
}
