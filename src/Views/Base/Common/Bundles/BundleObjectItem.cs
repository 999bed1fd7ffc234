/*
 * Wraps one named asset inside a bundle and tells listeners once it has loaded or failed. A
 * factory picks a typed subclass from the asset's declared type. The loader stores the result
 * through SetLoadedAsset, flags a failure with IsError, then calls RaiseEvents, which fires each
 * event at most once and drops all handlers afterwards.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Login.Bundles;
using UnityEngine;

namespace Assets.Views.Base.Common.Bundles
{
    public abstract class BundleObjectItem
    {
        public abstract bool IsLoaded { get; }

        public Bundle.Asset.Types Type { get; private set; }
        public string ObjectName { get; private set; }
        public Bundle Bundle { get; private set; }
        public HashSet<string> Sprites;
        public bool IsError { get; set; }

        public virtual bool HasSubscribers { get { return OnError != null; } }
        public event Action<string> OnError;

        protected BundleObjectItem(Bundle.Asset info, Bundle bundle)
        {
            ObjectName = info.Name;
            Type = info.Type;
            // The sprite names are copied into a new set, so later changes to the asset
            // description do not reach this item; a null list stays null.
            Sprites = info.Sprites == null ? null : new HashSet<string>(info.Sprites);
            Bundle = bundle;
        }

        /// <summary>
        /// Handlers are cleared and the error flag reset even when nothing fired, so each raise
        /// ends the current round of subscribers.
        /// </summary>
        protected void RaiseOnError()
        {
            if (IsError && OnError != null)
                OnError(ObjectName);

            OnError = null;
            IsError = false;
        }

        public virtual void RaiseEvents()
        {
            RaiseOnError();
        }

        public abstract void UnloadObject();
        public abstract void SetLoadedAsset(UnityEngine.Object obj);

        public static BundleObjectItem CreateBundleObjectItem(Bundle bundle, Bundle.Asset asset)
        {
            switch (asset.Type)
            {
                case Bundle.Asset.Types.GameObject:
                    return new BundleObjectItem<GameObject>(asset, bundle);
                case Bundle.Asset.Types.Texture:
                    return new BundleObjectItem<Texture>(asset, bundle);
                case Bundle.Asset.Types.Atlas:
                    return new BundleObjectItem<UIAtlas>(asset, bundle);
            }

            // Any other asset type yields null, so callers must check the result.
            return null;
        }
    }

    public class BundleObjectItem<T> : BundleObjectItem where T : UnityEngine.Object
    {
        public override bool IsLoaded { get { return LoadedObject != null; } }
        public T LoadedObject { get; private set; }

        /// <summary>
        /// Counts load handlers as well, so a bundle can ask whether anyone still waits on this
        /// item.
        /// </summary>
        public override bool HasSubscribers { get { return base.HasSubscribers || OnLoaded != null; } }
        public event Action<T> OnLoaded;

        public BundleObjectItem(Bundle.Asset info, Bundle bundle)
            : base(info, bundle)
        { }

        protected void RaiseOnLoaded()
        {
            if (LoadedObject != null && OnLoaded != null)
                OnLoaded(LoadedObject);

            OnLoaded = null;
        }

        public override void RaiseEvents()
        {
            base.RaiseEvents();
            // Error handlers run before load handlers.
            RaiseOnLoaded();
        }

        public override void UnloadObject()
        {
            // Unity's object truth test also treats an already destroyed object as missing, so a
            // second unload returns early.
            if (!LoadedObject)
                return;

            UnityEngine.Object.DestroyImmediate(LoadedObject, true);
            LoadedObject = null;
        }

        public override void SetLoadedAsset(UnityEngine.Object obj)
        {
            // An object of another type becomes null here, which leaves IsLoaded false.
            LoadedObject = obj as T;
        }
    }
}
