/*
 * Tracks one bundle download. It works out the bundle's locale-specific name, version and URL from
 * the manifest, moves through a small load state machine, and holds the object items waiting on
 * it. The loader asks GetHasActiveReferences whether anyone still needs the bundle. Once the state
 * is Loaded or Failed, TryRaiseReferencesCallbacks notifies and releases every waiting item.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Login.Bundles;

namespace Assets.Views.Base.Common.Bundles
{
    public class BundleProcessingItem
    {
        public Bundle Bundle { get; private set; }

        public int FinalVersion { get; private set; }
        public string FinalName { get; private set; }
        public string Url { get; private set; }

        /// <summary>
        /// Allowed moves are Loading to Waiting, and Loading or Waiting to Loaded or Failed; every
        /// other call is logged and ignored, so Loaded and Failed are final.
        /// </summary>
        private enum State
        {
            Loading,
            Waiting,

            Loaded,
            Failed,
        }

        private State _state;
        /// <summary>
        /// A set, so adding the same item twice keeps one entry and that item is notified once.
        /// </summary>
        private readonly HashSet<BundleObjectItem> _references = new HashSet<BundleObjectItem>();
        public int Attempts;

        public bool IsLoading() { return _state == State.Loading; }
        public bool IsWaitng() { return _state == State.Waiting; }
        public bool IsLoaded() { return _state == State.Loaded; }
        public bool IsFailed() { return _state == State.Failed; }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void SetWaitng()
        {
            if (_state != State.Loading)
            {
                Log.ErrorFormat("Processing item: invalid item state {0}, SetWaitng() expected Loading", _state);
                return;
            }

            _state = State.Waiting;
        }

        public void SetLoaded()
        {
            if (_state != State.Loading && _state != State.Waiting)
            {
                Log.ErrorFormat("Processing item: invalid item state {0}, SetLoaded() expected Loading or Waiting", _state);
                return;
            }

            _state = State.Loaded;
        }

        public void SetFailed()
        {
            if (_state != State.Loading && _state != State.Waiting)
            {
                Log.ErrorFormat("Processing item: invalid item state {0}, SetFailed() expected Loading or Waiting", _state);
                return;
            }

            _state = State.Failed;
        }

        public BundleProcessingItem(Manifest manifest, Bundle bundle, string localePrefix)
        {
            Bundle = bundle;
            FinalVersion = bundle.Version;
            FinalName = bundle.Name;
            _state = State.Loading;

            // With no locale given or no locale list, the base name and version are kept. A locale
            // must match the whole string, ignoring case; when none matches, the first listed
            // locale is used.
            if (!String.IsNullOrEmpty(localePrefix) && Bundle.Locales != null && Bundle.Locales.Count > 0)
            {
                var localeIndex = Bundle.Locales.FindIndex(item => String.Equals(localePrefix, item.Locale, StringComparison.OrdinalIgnoreCase));
                if (localeIndex == -1)
                    localeIndex = 0;

                var localeInfo = Bundle.Locales[localeIndex];
                FinalVersion = localeInfo.Version;
                FinalName = String.Format("{0}_{1}", bundle.Name, localeInfo.Locale);
            }

            var urlSuffix = manifest.UrlSuffix;
            // Example: name "ui", locale "en" at version 5 and suffix "android" give
            // manifest.BundlesUrl + "/5/ui_en.android.unity3d".
            var bundleName = FinalName + "." + urlSuffix + ".unity3d";
            Url = manifest.BundlesUrl + "/" + FinalVersion + "/" + bundleName;
        }

        public void AddReference(BundleObjectItem item)
        {
            _references.Add(item);
        }

        public void RemoveReference(BundleObjectItem item)
        {
            _references.Remove(item);
        }

        public bool GetHasActiveReferences()
        {
            foreach (var item in _references)
            {
                if (item.HasSubscribers)
                    return true;
            }

            return false;
        }

        public void TryRaiseReferencesCallbacks()
        {
            // Callbacks wait until a final state is reached, and the set is cleared afterwards, so
            // this bundle notifies each item only once.
            if (IsWaitng() || IsLoading())
                return;

            foreach (var item in _references)
                item.RaiseEvents();

            _references.Clear();
        }

        public override string ToString()
        {
            return Bundle.ToString();
        }
    }
}
