/*
 * Base for blocks that connect a binding's properties and receivers. Bind resolves each property
 * path and subscribes a handler per property, collection and receiver. Those handlers call
 * OnContextPropertyChanged or OnControlPropertyChanged, which subclasses override. Every delegate
 * is stored in _lambdas so Unbind can remove the exact instance it added. Reset empties that map.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    using Property = ViewModel.Base.Common.Contextes.Core.Property;
    using PropertyData = PropertyBlock.PropertyData;
    using Collection = ViewModel.Base.Common.Contextes.Core.Collection;

    [Serializable]
    public abstract class SynchronizationBlockBase : BindingContainsBase
    {
        /// <summary>
        /// Keyed by the PropertyData or receiver it serves. An entry is overwritten if Bind runs
        /// again for the same key.
        /// </summary>
        private readonly Dictionary<object, Delegate> _lambdas = new Dictionary<object, Delegate>();

        /// <summary>
        /// Default hooks do nothing, so a subclass handles only the directions it overrides.
        /// </summary>
        protected virtual void OnContextPropertyChanged(PropertyData risedProp) {}
        protected virtual void OnControlPropertyChanged(ReceiverBase risedReseiver) {}

        public virtual void OnChange() {}

        public virtual void OnAwake() { }

        public virtual void OnStart() { }

        protected virtual void UpdateSubscriber(PropertyData propertyData) {}

        /// <summary>
        /// A path is resolved as a property first, then as a collection, then as a command. Call
        /// Bind once per Unbind: a second Bind replaces the stored delegate, and Unbind then
        /// removes only the latest one.
        /// </summary>
        public virtual void Bind()
        {
            List<PropertyData> bindableProps = OuterBinding.PropertyBlock.Properties;
            foreach (PropertyData propertyData in bindableProps)
            {
                Property property;
                if (OuterBinding.TryFindProperty(propertyData.Path, out property))
                {
                    propertyData.Property = property;
                    if (propertyData.Property != null)
                    {
                        NotifyPropertyChanged lambda = () => OnContextPropertyChanged(propertyData);
                        _lambdas[propertyData] = lambda;
                        // Runs after Property is assigned and before the handler is attached.
                        UpdateSubscriber(propertyData);
                        propertyData.Property.OnChange += lambda;
                    }
                }
                else if (OuterBinding.HasCollection(propertyData.Path))
                {
                    propertyData.Collection = OuterBinding.FindCollection(propertyData.Path);
                    if (propertyData.Collection != null)
                    {
                        Collection.ItemsChanged lambda = () => OnContextPropertyChanged(propertyData);
                        _lambdas[propertyData] = lambda;
                        propertyData.Collection.OnItemsChanged += lambda;
                    }
                }
                else
                {
                    // Fallback when the path names neither a property nor a collection. Commands
                    // get no subscription.
                    propertyData.Command = OuterBinding.FindCommand(propertyData.Path);
                }
            }

            List<ReceiverBase> bindableControls = OuterBinding.ReceiverBlock.Receivers;
            foreach (ReceiverBase receiver in bindableControls)
            {
                EventDelegate.Callback lambda = () => OnControlPropertyChanged(receiver);
                _lambdas[receiver] = lambda;
                receiver.OnControlChange += lambda;
            }
        }

        public virtual void Unbind()
        {
            List<PropertyData> bindableProps = OuterBinding.PropertyBlock.Properties;
            foreach (PropertyData propertyData in bindableProps)
            {
                // A missing key means nothing was subscribed for this entry, so it is skipped.
                if (propertyData.Collection != null && _lambdas.ContainsKey(propertyData))
                {
                    propertyData.Collection.OnItemsChanged -= _lambdas[propertyData] as Collection.ItemsChanged;
                }
                if (propertyData.Property != null && _lambdas.ContainsKey(propertyData))
                {
                    propertyData.Property.OnChange -= _lambdas[propertyData] as NotifyPropertyChanged;
                }
                propertyData.Command = null;
            }

            List<ReceiverBase> bindableControls = OuterBinding.ReceiverBlock.Receivers;
            foreach (ReceiverBase receiver in bindableControls)
            {
                if (_lambdas.ContainsKey(receiver))
                {
                    receiver.OnControlChange -= _lambdas[receiver] as EventDelegate.Callback;
                }
            }
        }

        /// <summary>
        /// Clears the map without unsubscribing. After Reset, Unbind finds no delegates and leaves
        /// any handlers attached.
        /// </summary>
        public void Reset()
        {
            _lambdas.Clear();
        }
    }
}
