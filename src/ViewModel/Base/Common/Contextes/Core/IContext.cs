using System;

namespace Assets.ViewModel.Base.Common.Contextes.Core {
    /// <summary>
    /// This notification takes no arguments, so a listener has to read the new value back itself.
    /// </summary>
    public delegate void NotifyPropertyChanged();

    /// <summary>
    /// The base interface for all contexts classes.
    /// </summary>
    public interface IContext {
        /// <summary>
        /// Enabled tells whether event notifications are switched on, which Enable and Disable
        /// change.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Enables event notifications.
        /// </summary>
        void Enable();

        /// <summary>
        /// Disables event notifications.
        /// </summary>
        void Disable();

        /// <summary>
        /// Not meant to be called by client code.
        /// Commonly used by context tree interpretation engine.
        /// </summary>
        Delegate FindCommand(IBindingPath path, IBinding binding);

        /// <summary>
        /// Not meant to be called by client code.
        /// Commonly used by context tree interpretation engine.
        /// </summary>
        Property FindProperty(IBindingPath path, IBinding binding);

        /// <summary>
        /// Not meant to be called by client code.
        /// Commonly used by context tree interpretation engine.
        /// </summary>
        IContextCollection FindCollection(IBindingPath path, IBinding binding);

        /// <summary>
        /// Not meant to be called by client code.
        /// Commonly used by context tree interpretation engine.
        /// </summary>
        bool HasProperty(IBindingPath path, IBinding binding);

        /// <summary>
        /// Not meant to be called by client code.
        /// Commonly used by context tree interpretation engine.
        /// </summary>
        bool HasCollection(IBindingPath path, IBinding binding);
    }
}
