/*
 * Downloads the asset bundles listed in a manifest through Unity's WWW cache and hands out the
 * GameObjects, textures and UIAtlas objects inside them by asset name. Initialize builds a
 * name-to-item table from the manifest. Load then queues the required bundles, and once all of
 * them succeed it queues the optional ones; the GetOrWait methods queue single bundles on demand
 * and report back through per-item callbacks. One coroutine drains _loadingBundles one bundle at a
 * time, retries failures with growing delays, and moves each finished bundle to _loadedBundles as
 * loaded, waiting on parent bundles, or failed. Bundles downloaded before anyone asked for their
 * assets, or before their parents finished, are parked in _cachedAssetBundles and unpacked later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using static Assets.Model.Base.AppModel;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Login.Bundles;
using Assets.ViewModel.Base.Common.Bundles;
using UnityEngine;
using ILog = Assets.Model.Base.Common.Logging.ILog;
using Object = UnityEngine.Object;

namespace Assets.Views.Base.Common.Bundles
{
    /// <summary>
    /// Being a MonoBehaviour lets it run the download and progress coroutines; StopAllCoroutines in
    /// Clean and Uninitialize ends any load in flight.
    /// </summary>
    public class BundleManager : MonoBehaviour, IBundleManager
    {
        /// <summary>
        /// Number of retry rounds a failing bundle may reach; with GetProcessingItemRound's round
        /// sizes of 1, 2 and 3 attempts, a bundle is marked failed on its sixth failed download.
        /// </summary>
        private const int MaxLoadAttemptsRounds = 3;
        /// <summary>
        /// Used as seconds per past attempt before a retry: a bundle with Attempts = 2 waits 3 * 2
        /// = 6 seconds before its next download starts.
        /// </summary>
        private const int LoadingAttemptsBeforePostpone = 3;

        /// <summary>
        /// When true, no required load starts, TryEnqueueBundleLoading refuses every bundle and
        /// StartBundleLoading does nothing; being static, it applies to every instance.
        /// </summary>
        public static bool DisableBundlesLoad = false;
        
        /// <summary>
        /// Progress denominator: the number of required bundles found in the manifest, set by
        /// StartLoadRequired and lowered when a queued bundle of a disabled group is skipped.
        /// </summary>
        private int _totalObjects;
        /// <summary>
        /// Bundle group numbers that are never queued nor downloaded; filled once in Initialize
        /// from GetDisableBundleGroups.
        /// </summary>
        private List<int> _preloadDisabledGroups;
        /// <summary>
        /// Every manifest asset keyed by its name, first entry winning on duplicates; GetBundleItem
        /// and CanGetBundleForAsset look keys up by the lower-cased request name.
        /// </summary>
        private readonly Dictionary<string, BundleObjectItem> _bundleObjectItems = new Dictionary<string, BundleObjectItem>();
        /// <summary>
        /// Queue of bundles still to download; GetNextBundleToProcess favours entries near the end,
        /// so on equal priority appending moves a bundle forward and inserting at index 0 moves it
        /// back.
        /// </summary>
        private readonly List<BundleProcessingItem> _loadingBundles = new List<BundleProcessingItem>();
        /// <summary>
        /// Bundles that left the download queue for good: loaded, waiting on parents, or failed.
        /// TryEnqueueBundleLoading refuses any bundle found here.
        /// </summary>
        private readonly List<BundleProcessingItem> _loadedBundles = new List<BundleProcessingItem>();
        /// <summary>
        /// Downloaded bundles whose assets have not been extracted yet, because nothing referenced
        /// them or their parents were still queued; GetLoadedObject or ResolveDependecies unpack
        /// them later.
        /// </summary>
        private readonly Dictionary<BundleProcessingItem, AssetBundle> _cachedAssetBundles = new Dictionary<BundleProcessingItem, AssetBundle>();
        /// <summary>
        /// Bundles that some manifest bundle names as a parent stay loaded here after their assets
        /// are extracted, so later child bundles can still resolve against them.
        /// </summary>
        private readonly List<AssetBundle> _openParentAssetBundles = new List<AssetBundle>();

        private Manifest _manifest;
        private string _localePrefix;

        private bool _initialized;
        private bool _loading;
        /// <summary>
        /// Progress event dispatched when Load starts and again each time Progress rises.
        /// </summary>
        private GlobalEventGameLoadingProgress _currentEvent;
        private WWW _currentWWW;
        /// <summary>
        /// Error text handed from ProgressUpdater to ProcessBundleLoading when a download errors
        /// midway and ProgressUpdater disposes the WWW; read and cleared once per bundle.
        /// </summary>
        private string _errorForDisposedWWW;
        
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo .GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raised only at the end of Clean, not by Uninitialize.
        /// </summary>
        public event Action ClearedUp;

        /// <summary>
        /// Url of the bundle being downloaded, null between downloads.
        /// </summary>
        public string CurrentLoadingBundle { get; private set; }

        /// <summary>
        /// Percentage from 0 to 100 of the current download only.
        /// </summary>
        public int CurrentProgress { get; private set; }

        /// <summary>
        /// Overall fraction of the required load; only ProgressUpdater raises it, and Clean and
        /// Uninitialize reset it to 0.
        /// </summary>
        public float Progress { get; private set; }

        /// <summary>
        /// Bundle currently being downloaded; while it is set, TryEnqueueBundleLoading returns it
        /// for the same bundle, so on-demand requests attach to the running download.
        /// </summary>
        public BundleProcessingItem Processing { get; private set; }

        /// <summary>
        /// Required bundles queued by the last Load; BundlesLoadingFinished nulls it once none
        /// failed and starts the optional pass, so that pass runs at most once per Load.
        /// </summary>
        private List<BundleProcessingItem> _processingBundlesList = null;


        /// <summary>
        /// Runs once until Uninitialize, and a second call only logs. The flag is set before the
        /// manifest check, so with no manifest the manager counts as initialized but has an empty
        /// item table, and Load does nothing.
        /// </summary>
        public void Initialize()
        {
            MainThread.CheckCurrent();

            if (_initialized)
            {
                Log.Error("[BM]: Already initialized");
                return;
            }

            _initialized = true;

            // Copied into a list here, so later changes to the animation setting take effect only
            // after re-initialization.
            _preloadDisabledGroups = new List<int>(GetDisableBundleGroups());

            _manifest = Assets.Model.Base.AppModel.Settings.Bundles.Manifest;

            if (_manifest == null)
            {
                Log.Warn("[BM]: Bundle Manifest: <none>");
                return;
            }

            CreateBundlesCache();

            Log.InfoFormat("[BM]: Bundle Manifest: root '{0}', suffix '{1}'", _manifest.BundlesUrl, _manifest.UrlSuffix);

            // An empty bundle list is still a valid initialized state; only the stats log is
            // skipped.
            if (_manifest.Bundles == null || _manifest.Bundles.Count <= 0)
            {
                Log.InfoFormat("[BM]: Bundles to load: <none>");
                return;
            }

            // Log bundles stat.
            Log.InfoFormat("[BM]: BundleManager: Total bundles = {0}, required bundles = {1}, optional bundles = {2}",
                        _manifest.Bundles.Count, _manifest.RequiredBundles.Count, _manifest.OptionalBundles.Count);
        }

        /// <summary>
        /// Stops loading and unloads everything loaded, but keeps the manifest, item table, locale
        /// and disabled groups so that Load can run again; listeners learn of it through ClearedUp.
        /// </summary>
        public void Clean()
        {
            MainThread.CheckCurrent();

            if (!_initialized)
            {
                return;
            }

            // Stops both ProcessBundleLoading and its ProgressUpdater; _loading is reset below so
            // the next StartBundleLoading can start a new coroutine.
            StopAllCoroutines();

            // Destroy www.
            if (_currentWWW != null)
            {
                _currentWWW.Dispose();
                _currentWWW = null;
            }

            // Clean up fields.
            _currentEvent = null;
            _errorForDisposedWWW = null;
            Processing = null;
            CurrentProgress = 0;
            Progress = 0f;
            _loading = false;
            _loadingBundles.Clear();
            _loadedBundles.Clear(); 

            // Unload preloaded objects.
            foreach (var @object in _bundleObjectItems.Values)
            {
                // The items stay in the table, so names still resolve after Clean.
                @object.UnloadObject();
            }

            // Unload cached asset bundles.
            foreach (var cachedBundle in _cachedAssetBundles.Values)
            {
                // Unity objects compare false once destroyed, so bundles already unloaded are
                // skipped; Unload(true) also destroys objects taken from them.
                if (cachedBundle)
                {
                    cachedBundle.Unload(true);
                }
            }

            // Clean up cached bundles.
            _cachedAssetBundles.Clear();
            UnloadOpenParentAssetBundles();

            if (ClearedUp != null)
            {
                ClearedUp();
            }
        }

        /// <summary>
        /// Full reset to the state before Initialize, including the item table and the required
        /// list; unlike Clean it raises no event.
        /// </summary>
        public void Uninitialize()
        {
            MainThread.CheckCurrent();

            if (!_initialized)
            {
                return;
            }

            StopAllCoroutines();

            // Destroy www.
            if (_currentWWW != null)
            {
                _currentWWW.Dispose();
                _currentWWW = null;
            }

            // Clean up fields.
            _preloadDisabledGroups = null;
            _manifest = null;
            _localePrefix = null;
            _initialized = false;
            _totalObjects = 0;
            _loading = false;
            _currentEvent = null;
            _errorForDisposedWWW = null;
            Processing = null;
            _processingBundlesList = null;


            CurrentLoadingBundle = null;
            CurrentProgress = 0;
            Progress = 0f;
            _loadingBundles.Clear();
            _loadedBundles.Clear();

            // Unload preloaded objects.
            foreach (var @object in _bundleObjectItems.Values)
            {
                @object.UnloadObject();
            }

            _bundleObjectItems.Clear();

            // Unload cached asset bundles.
            foreach (var cachedBundle in _cachedAssetBundles.Values)
            {
                if (cachedBundle)
                {
                    cachedBundle.Unload(true);
                }
            }

            // Clean up cached bundles.
            _cachedAssetBundles.Clear();
            UnloadOpenParentAssetBundles();
        }

        /// <summary>
        /// Unload(true) also destroys the assets already extracted from these parent bundles.
        /// </summary>
        private void UnloadOpenParentAssetBundles()
        {
            foreach (var parentBundle in _openParentAssetBundles)
            {
                if (parentBundle)
                {
                    parentBundle.Unload(true);
                }
            }
            _openParentAssetBundles.Clear();
        }

        /// <summary>
        /// Keeps only the language part of the culture name, so "en-US" becomes "en", and null
        /// clears it. TryEnqueueBundleLoading refuses localized bundles while the prefix is empty,
        /// so this has to run before they are queued.
        /// </summary>
        public void SetLocale(CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                _localePrefix = null;
            }
            else
            {
                var parts = cultureInfo.Name.Split('-');
                _localePrefix = parts.Length > 0 ? parts[0] : null;
            }
        }

        /// <summary>
        /// The event is dispatched once before queuing, so listeners see the start even when no
        /// bundle needs loading; ProgressUpdater re-dispatches the same object as progress grows.
        /// </summary>
        public void Load(GlobalEventGameLoadingProgress progressEvent)
        {
            StaticEvent.DispatchEnqueue(_currentEvent = progressEvent);
            StartLoadRequired();
        }

        /// <summary>
        /// Group 1 is excluded while the local animation setting is off; otherwise no group is
        /// excluded.
        /// </summary>
        private IEnumerable<int> GetDisableBundleGroups()
        {
            if (!Assets.Model.Base.AppModel.Settings.AnimationEnabledLocal)
            {
                yield return 1;
            }
        }

        /// <summary>
        /// Each item is built by BundleObjectItem.CreateBundleObjectItem from its bundle and asset
        /// entry; bundles with no asset list add nothing.
        /// </summary>
        private void CreateBundlesCache()
        {
            _bundleObjectItems.Clear();

            if (_manifest.Bundles == null)
            {
                Log.Warn("[BM]: Failed to create BundlesCache! No bundles in manifest found!");
                return;
            }

            foreach (var bundle in _manifest.Bundles)
            {
                if (bundle.Assets == null)
                {
                    continue;
                }

                foreach (var asset in bundle.Assets)
                {
                    // Asset names must be unique across the whole manifest; a later duplicate is
                    // logged and ignored, so a lookup always reaches the first bundle listing the
                    // name.
                    if (_bundleObjectItems.ContainsKey(asset.Name))
                    {
                        Log.ErrorFormat("[BM]: Manifest already contains object with same name [BundleName: {0}, ObjectName: {1}, ObjectType: {2}]",
                            bundle.Name, asset.Name, asset.Type);
                        continue;
                    }

                    _bundleObjectItems.Add(asset.Name, BundleObjectItem.CreateBundleObjectItem(bundle, asset));
                }
            }
        }

        private void Dispatch(Action<Exception> e, Exception exception = null)
        {
            if (e != null)
            {
                e(exception);
            }
        }

        #region IBundleManager

        /// <summary>
        /// These checks only ask whether the manifest lists the name with that asset type; they
        /// neither load nor queue anything.
        /// </summary>
        public bool CanGetBundleForGameObject(string objName)
        {
            return CanGetBundleForAsset(objName, Bundle.Asset.Types.GameObject);
        }

        public bool CanGetBundleForTexture2D(string objName)
        {
            return CanGetBundleForAsset(objName, Bundle.Asset.Types.Texture);
        }

        /// <summary>
        /// A sprite is found through the atlas that lists it, so this answers for that atlas.
        /// </summary>
        public bool CanGetBundleForSprite(string objName)
        {
            var atlasName = GetAtlasBySprite(objName);
            return !string.IsNullOrEmpty(atlasName) && CanGetBundleForAsset(atlasName, Bundle.Asset.Types.Atlas);
        }

        public bool CanGetBundleForSound(string objName)
        {
            return CanGetBundleForAsset(objName, Bundle.Asset.Types.Sound);
        }

        /// <summary>
        /// Returns the object only if it is already available, possibly by unpacking a cached
        /// bundle; it never starts a download.
        /// </summary>
        public GameObject GetGameObject(string objName)
        {
            return GetLoadedObject<GameObject>(objName, Bundle.Asset.Types.GameObject);
        }

        /// <summary>
        /// Returns the object at once when available; otherwise it returns null, queues the bundle,
        /// and onLoaded or onError fire later. rise raises the bundle's place in the queue.
        /// </summary>
        public GameObject GetOrWaitGameObject(string objName, bool rise = false,
            Action<GameObject> onLoaded = null, Action<string> onError = null)
        {
            return GetOrWait(objName, Bundle.Asset.Types.GameObject, rise, onLoaded, onError);
        }

        public Texture GetTexture(string objName)
        {
            return GetLoadedObject<Texture>(objName, Bundle.Asset.Types.Texture);
        }

        public Texture GetOrWaitTexture(string objName, bool rise = false,
            Action<Texture> onLoaded = null, Action<string> onError = null)
        {
            return GetOrWait(objName, Bundle.Asset.Types.Texture, rise, onLoaded, onError);
        }

        /// <summary>
        /// Resolves the atlas that lists the sprite, then waits for that atlas; callbacks receive
        /// the UIAtlas, not the sprite.
        /// </summary>
        public UIAtlas GetOrWaitAtlas(string spriteName, bool rise = false,
            Action<UIAtlas> onLoaded = null, Action<string> onError = null)
        {
            if (_manifest == null)
            {
                Log.ErrorFormat("[BM]: Sprite cannot be loaded because manifest has not been set yet.\nSprite name: '{0}'", spriteName);
                return null;
            }

            string atlasName = GetAtlasBySprite(spriteName);
            if (String.IsNullOrEmpty(atlasName))
            {
                Log.ErrorFormat("[BM]: Can't resolve an atlas by sprite name.\nAtlas name: '{0}', Sprite name: '{1}'", atlasName, spriteName);
                return null;
            }

            return GetOrWait(atlasName, Bundle.Asset.Types.Atlas, rise, onLoaded, onError);
        }

        /// <summary>
        /// Linear scan over every item that returns an empty string when no atlas lists the sprite;
        /// if several atlases list it, the dictionary's enumeration order decides.
        /// </summary>
        private string GetAtlasBySprite(string spriteName)
        {
            string atlasName = String.Empty;
            foreach(var atlasInfo in _bundleObjectItems)
            {
                if (atlasInfo.Value.Type == Bundle.Asset.Types.Atlas &&
                    atlasInfo.Value.Sprites != null && atlasInfo.Value.Sprites.Contains(spriteName))
                {
                    atlasName = atlasInfo.Key;
                    break;
                }
            }

            return atlasName;
        }

        /// <summary>
        /// Three outcomes: the object is returned at once; the bundle has already failed, so
        /// onError runs now and null is returned; or callbacks are subscribed on the item and null
        /// is returned until the bundle loads.
        /// </summary>
        private T GetOrWait<T>(string objName, Bundle.Asset.Types type, bool rise, 
            Action<T> onLoaded, Action<string> onError) where T : Object
        {
            if (_manifest == null)
            {
                Log.ErrorFormat("[BM]: Object cannot be loaded because manifest has not been set yet.\nObject name: '{0}'", objName);
                return null;
            }

            var bundleItem = GetBundleItem<T>(objName, type);
            if (bundleItem == null)
            {
                Log.ErrorFormat("[BM]: Can't resolve bundle by object name.\nObject name: '{0}'", objName);
                return null;
            }

            var loadedObject = GetLoadedObject(bundleItem);
            if (loadedObject)
            {
                return loadedObject;
            }

            // A bundle in _loadedBundles is loaded, waiting or failed; a failed one is reported
            // right away rather than subscribed.
            var loadedProcessing = _loadedBundles.Find(p => p.Bundle == bundleItem.Bundle);
            if (loadedProcessing != null && loadedProcessing.IsFailed())
            {
                Log.Warn("[BM]: Couldn't load object for " + objName);
                if (onError != null)
                {
                    onError(objName);
                }
                return null;
            }

            if (onLoaded != null)
            {
                // Handlers stay on the item until an Unsubscribe method removes them; subscribing
                // the same delegate twice adds it twice.
                bundleItem.OnLoaded += onLoaded;
            }

            if (onError != null)
            {
                bundleItem.OnError += onError;
            }

            // A waiting bundle is already downloaded and cached, so it only needs this item as a
            // reference; Process unpacks only referenced bundles on that pass, and
            // ResolveDependecies then raises the callbacks.
            if (loadedProcessing != null && loadedProcessing.IsWaitng())
            {
                loadedProcessing.AddReference(bundleItem);
                return null;
            }

            // Otherwise the bundle is queued, or found already queued or downloading, and the item
            // is added to it as a reference.
            EnqueueBundleItem(bundleItem, rise);
            return null;
        }

        /// <summary>
        /// An unknown name and a type mismatch both give false; the name is lower-cased before
        /// lookup.
        /// </summary>
        private bool CanGetBundleForAsset(string objName, Bundle.Asset.Types type)
        {
            BundleObjectItem bundleItem;
            if (!_bundleObjectItems.TryGetValue(objName.ToLowerInvariant(), out bundleItem))
            {
                return false;
            }
            if (bundleItem == null || bundleItem.Type != type)
	        {
		        return false;
	        }
            return true;
        }

        private T GetLoadedObject<T>(string objName, Bundle.Asset.Types type) where T : Object
        {
            var item = GetBundleItem<T>(objName, type);
            return GetLoadedObject(item);
        }
        
        /// <summary>
        /// Lazily unpacks a bundle that was downloaded without references: Process runs with
        /// ignoreReferences, so the assets load even though nobody subscribed, and on success the
        /// cached AssetBundle entry is dropped.
        /// </summary>
        private T GetLoadedObject<T>(BundleObjectItem<T> item) where T : Object
        {
            if (item == null)
            {
                return null;
            }

            if (item.LoadedObject)
            {
                return item.LoadedObject;
            }

            var bundleProcessing = _loadedBundles.Find(p => p.Bundle == item.Bundle);
            // The bundle is not downloaded yet or is still waiting on parents, so nothing can be
            // unpacked now.
            if (bundleProcessing == null || bundleProcessing.IsWaitng())
            {
                return null;
            }

            AssetBundle assetBundle;
            // Without a live cached AssetBundle there is nothing to unpack from; a false Unity
            // object means it was unloaded.
            if (!_cachedAssetBundles.TryGetValue(bundleProcessing, out assetBundle) || !assetBundle)
            {
                return null;
            }

            int count;
            if (!Process(bundleProcessing, assetBundle, out count, true))
            {
                return null;
            }
            _cachedAssetBundles.Remove(bundleProcessing);

            return item.LoadedObject;
        }

        /// <summary>
        /// Returns null for an unknown name, a different asset type, or an item that is not a
        /// BundleObjectItem&lt;T&gt;.
        /// </summary>
        private BundleObjectItem<T> GetBundleItem<T>(string objName, Bundle.Asset.Types type) where T : Object
        {
            BundleObjectItem bundleItem;
            if (!_bundleObjectItems.TryGetValue(objName.ToLowerInvariant(), out bundleItem))
            {
                return null;
            }

            if (bundleItem.Type != type)
            {
                return null;
            }
            return bundleItem as BundleObjectItem<T>;
        }

        /// <summary>
        /// Removes handlers added by GetOrWaitGameObject; C# delegate removal needs the same method
        /// and target, so pass the delegates that were subscribed. Unknown names are ignored.
        /// </summary>
        public void UnsubscribeLoadingGameObject(string objName, Action<GameObject> onLoaded, Action<string> onError = null)
        {
            var bundleItem = GetBundleItem<GameObject>(objName, Bundle.Asset.Types.GameObject);
            if (bundleItem == null)
            {
                return;
            }

            if (onLoaded != null)
            {
                bundleItem.OnLoaded -= onLoaded;
            }

            if (onError != null)
            {
                bundleItem.OnError -= onError;
            }
        }

        public void UnsubscribeLoadingTexture(string objName, Action<Texture> onLoaded, Action<string> onError = null)
        {
            var bundleItem = GetBundleItem<Texture>(objName, Bundle.Asset.Types.Texture);
            if (bundleItem == null)
            {
                return;
            }

            if (onLoaded != null)
            {
                bundleItem.OnLoaded -= onLoaded;
            }

            if (onError != null)
            {
                bundleItem.OnError -= onError;
            }
        }

        /// <summary>
        /// Goes through the same sprite-to-atlas lookup as GetOrWaitAtlas to reach the item the
        /// handlers were added to.
        /// </summary>
        public void UnsubscribeLoadingAtlas(string spriteName, Action<UIAtlas> onLoaded, Action<string> onError = null)
        {
            string atlasName = GetAtlasBySprite(spriteName);
            if (String.IsNullOrEmpty(atlasName))
            {
                return;
            }

            var bundleItem = GetBundleItem<UIAtlas>(atlasName, Bundle.Asset.Types.Atlas);
            if (bundleItem == null)
            {
                return;
            }

            if (onLoaded != null)
            {
                bundleItem.OnLoaded -= onLoaded;
            }

            if (onError != null)
            {
                bundleItem.OnError -= onError;
            }
        }

        #endregion IBundleManager

        /// <summary>
        /// Each call starts a fresh required list; _totalObjects counts every required bundle found
        /// in the manifest, including ones already loaded or not queued.
        /// </summary>
        private void StartLoadRequired()
        {
            if (DisableBundlesLoad)
                return;

            if (_manifest == null || _manifest.Bundles == null)
                return;

            _processingBundlesList = new List<BundleProcessingItem>();
            var processingBundles = LoadBundles(_manifest.RequiredBundles, _processingBundlesList);
            _totalObjects = processingBundles.Count;

            // log an error for a missing bundle
            foreach (var missingBundle in GetMissingBundles(_manifest.RequiredBundles, processingBundles))
            {
                // Names missing from the manifest are only logged, and the load goes on without
                // them.
                Log.ErrorFormat("[BM]: Bundle name '{0}' which is required to preload is not found in bundles list", missingBundle);
            }
        }

        /// <summary>
        /// Runs from BundlesLoadingFinished after every required bundle has succeeded; its item
        /// list is not kept, so its own completion stops at the null check there.
        /// </summary>
        private void StartLoadOptional()
        {
            if (_manifest.OptionalBundles == null || _manifest.OptionalBundles.Count == 0)
                return;

            var processingBundles = LoadBundles(_manifest.OptionalBundles, new List<BundleProcessingItem>());
            foreach (var missingBundle in GetMissingBundles(_manifest.OptionalBundles, processingBundles))
            {
                Log.ErrorFormat("[BM]: Bundle name '{0}' which is scheduled to preload is not found in bundles list", missingBundle);
            }
        }

        /// <summary>
        /// Called whenever the queue drains, for required, optional and on-demand loads alike. If
        /// any required bundle failed, the list is kept, so this and every later drain skip the
        /// optional pass.
        /// </summary>
        private void BundlesLoadingFinished()
        {
            Log.InfoFormat("[BM]: BundlesLoadingFinished");

            if (_processingBundlesList == null)
                return;

            foreach (var bundle in _processingBundlesList)
            {
                if (bundle.IsFailed())
                    Log.InfoFormat("[BM]: bundle \"{0}\" loading failed", bundle.FinalName);
            }

            if(_processingBundlesList.Any(b => b.IsFailed()))
                return;

            _processingBundlesList = null;



            StartLoadOptional();
        }

        /// <summary>
        /// Set difference by name, giving listed names that produced no bundle; Except also drops
        /// duplicate names.
        /// </summary>
        private static IEnumerable<string> GetMissingBundles(IEnumerable<string> original,
            IEnumerable<Bundle> processingItems)
        {
            return original.Except(processingItems.Select(b => b.Name));
        }

        /// <summary>
        /// Waits one frame so that completion runs after LoadBundles and its caller return rather
        /// than inside them, even when nothing was queued.
        /// </summary>
        private IEnumerator FinishLoadingEmptyList()
        {
            yield return null;
            BundlesLoadingFinished();
        }

        /// <summary>
        /// Walks the names backwards, so with equal priorities the first listed bundle ends up last
        /// in the queue and downloads first. It returns every bundle found in the manifest, queued
        /// or not, while loading receives only the entries that are or will be downloading.
        /// </summary>
        private List<Bundle> LoadBundles(List<string> bundles, List<BundleProcessingItem> loading)
        {
            bool enqueued = false;
            var processingBundles = new List<Bundle>();
            for (int i = bundles.Count - 1; i >= 0; i--)
            {
                var bundleName = bundles[i];
                var bundle = _manifest.Bundles.Find(b => b.Name == bundleName);
                if (bundle == null)
                {
                    continue;
                }

                BundleProcessingItem processing;
                if (TryEnqueueBundleLoading(bundle, false, out processing))
                {
                    enqueued = true;
                    loading.Add(processing);
                }

                processingBundles.Add(bundle);
            }

            // The downloader starts only if something was queued; otherwise completion still runs,
            // one frame later.
            if (enqueued)
            {
                StartBundleLoading();
            }
            else
            {
                StartCoroutine(FinishLoadingEmptyList());
            }

            return processingBundles;
        }

        /// <summary>
        /// On success the item becomes a reference on the bundle's processing entry, which Process
        /// uses to decide whether to unpack and whose callbacks fire after download. A refusal
        /// (loading disabled, disabled group, already in _loadedBundles, or a localized bundle
        /// without locale) is only logged.
        /// </summary>
        private void EnqueueBundleItem(BundleObjectItem bundleItem, bool rise)
        {
            BundleProcessingItem processing;
            if (TryEnqueueBundleLoading(bundleItem.Bundle, rise, out processing))
            {
                processing.AddReference(bundleItem);
                StartBundleLoading();
            }
            else
            {
                Log.ErrorFormat("[BM]: Failed to enqueue bundle: {0}", bundleItem.Bundle.Name);
            }
        }

        /// <summary>
        /// True means processing is the entry that will download or is downloading the bundle. The
        /// checks run in order: loading disabled, the running download, disabled group, already
        /// finished, already queued, missing locale, then a new entry. A finished bundle returns
        /// false but still sets processing to its entry.
        /// </summary>
        private bool TryEnqueueBundleLoading(Bundle bundle, bool risePriority, out BundleProcessingItem processing)
        {
            processing = null;

            if (DisableBundlesLoad)
            {
                return false;
            }

            if (Processing != null && Processing.Bundle == bundle)
            {
                processing = Processing;
                return true;
            }

            if (_preloadDisabledGroups.Contains((int) bundle.Group))
            {
                return false;
            }

            processing = _loadedBundles.Find(i => i.Bundle == bundle);
            if (processing != null)
            {
                return false;
            }
            
            int index = _loadingBundles.FindIndex(i => i.Bundle == bundle);
            if (index != -1)
            {
                processing = _loadingBundles[index];
                // An already queued bundle with risePriority moves to the end, the place
                // GetNextBundleToProcess favours.
                if (index != _loadingBundles.Count - 1 && risePriority)
                {
                    _loadingBundles.RemoveAt(index);
                    _loadingBundles.Add(processing);
                }
                return true;
            }

            if (bundle.IsLocalized && String.IsNullOrEmpty(_localePrefix))
            {
                return false;
            }

            processing = new BundleProcessingItem(_manifest, bundle, _localePrefix);

            // Added before its parents, so parents queued below land after it and are picked first
            // when priorities tie.
            _loadingBundles.Add(processing);

            if (bundle.ParentBundles != null && bundle.ParentBundles.Count > 0)
            {
                foreach (var depBName in bundle.ParentBundles)
                {
	                var bundleDep = _manifest.Bundles.Find(b => b.Name == depBName);
	                if (bundleDep == null)
	                {
	                    continue;
	                }

                    BundleProcessingItem depProcessing;
                    // Parents are queued recursively with raised priority, so they move after the
                    // child even when already queued; the result is ignored, and parent names
                    // missing from the manifest are skipped.
                    TryEnqueueBundleLoading(bundleDep, true, out depProcessing);
                }
            }

            return true;
        }
        
        /// <summary>
        /// _loading keeps a second coroutine from starting; only a drained queue, Clean or
        /// Uninitialize clears it.
        /// </summary>
        private void StartBundleLoading()
        {
            if (DisableBundlesLoad)
                return;

            if (_loading)
            {
                return;
            }

            _loading = true;
            StartCoroutine(ProcessBundleLoading());
        }

        /// <summary>
        /// Downloads queued bundles one at a time until the queue is empty, including bundles
        /// queued while it runs. Each pass dequeues, waits out any retry delay and the Unity cache,
        /// downloads, then hands an error to ProcessError or unpacks with Process and moves the
        /// bundle to _loadedBundles.
        /// </summary>
        private IEnumerator ProcessBundleLoading()
        {
            while (_loadingBundles.Count > 0)
            {
                var stopWatch = Stopwatch.StartNew();

                Processing = GetNextBundleToProcess();
                // A bundle of a disabled group is dropped without download and without yielding,
                // and the progress total shrinks by one.
                if (_preloadDisabledGroups.Contains((int)Processing.Bundle.Group))
                {
                    _totalObjects--;
                    continue;
                }

                CurrentLoadingBundle = Processing.Url;

                if (Processing.Attempts > 0)
                {
                    // Retry back-off: Attempts = 1 waits 3 seconds, and Attempts = 3 waits 9
                    // seconds.
                    yield return new WaitForSeconds(LoadingAttemptsBeforePostpone * Processing.Attempts);
                }

                // Unless the feature flag turns this off, it waits until Unity's cache system
                // reports ready before LoadFromCacheOrDownload uses it.
                if (!Assets.Model.Base.AppModel.Settings.Features.CheckCacheReadyDisable)
                {
                    while (!Caching.ready)
                    {
                        yield return null;
                    }
                }

                Log.InfoFormat("[BM]: Start loading bundle; ProcessingName={0}, ProcessingUrl={1}, ProcessingFinalVersion={2}",
                    Processing.FinalName, Processing.Url, Processing.FinalVersion);

                _errorForDisposedWWW = null;
                // The final version selects the cached copy, so a bundle whose version is
                // unchanged loads from disk instead of downloading again.
                _currentWWW = WWW.LoadFromCacheOrDownload(Processing.Url, Processing.FinalVersion);

                var progressUpdater = ProgressUpdater(_currentWWW);
                // Runs beside this coroutine to publish progress and to abort on an early error.
                StartCoroutine(progressUpdater);

                yield return _currentWWW;

                StopCoroutine(progressUpdater);

                // An abort from ProgressUpdater leaves its message here; it counts as an error
                // even if the WWW itself shows none.
                var errorForDisposed = _errorForDisposedWWW;
                _errorForDisposedWWW = null;
                if (!String.IsNullOrEmpty(errorForDisposed) || !string.IsNullOrEmpty(_currentWWW.error))
                {
                    ProcessError(_currentWWW, errorForDisposed);
                }
                else
                {
                    var bundle = _currentWWW.assetBundle;
                    int loadedObjectsCount;

                    // False means the bundle was cached rather than unpacked, because it waits on
                    // parents or nothing references it yet; it still counts as downloaded and
                    // moves to _loadedBundles.
                    var bundleObjectsLoaded = Process(Processing, bundle, out loadedObjectsCount);
                    if (!bundleObjectsLoaded)
                    {
                        Log.InfoFormat("[BM]: Caching Bundle '{0}' (v{1}) was cancelled. Loading time {2} ms,  {3}",
                            Processing.FinalName, Processing.FinalVersion, stopWatch.ElapsedMilliseconds, Processing.Url);
                    }
                    else
                    {
                        Log.InfoFormat("[BM]: Bundle '{0}' (v{1}) loaded: {2} ms, {3} objects, {4}",
                            Processing.FinalName, Processing.FinalVersion, stopWatch.ElapsedMilliseconds, loadedObjectsCount, Processing.Url);
                    }
                    
                    _loadingBundles.Remove(Processing);
                    _loadedBundles.Add(Processing);


                    // This bundle has left the queue, so bundles waiting on it may now be
                    // unpacked.
                    ResolveDependecies();
                }

                CurrentLoadingBundle = null;
                _currentWWW.Dispose();
                _currentWWW = null;

                yield return null;

                if (!Assets.Model.Base.AppModel.Settings.Features.CheckCacheReadyDisable)
                {
                    while (!Caching.ready)
                    {
                        yield return null;
                    }
                }

                // Processing is cleared before the callbacks run, so a callback asking for the
                // same bundle finds it in _loadedBundles instead of attaching to a finished
                // download.
                var processed = Processing;
                Processing = null;

                // This runs after failed attempts too, not only after success.
                processed.TryRaiseReferencesCallbacks();
            }

            // _loading is cleared before BundlesLoadingFinished so that the optional load it may
            // start can launch a new coroutine.
            _loading = false;
            BundlesLoadingFinished();
        }

        /// <summary>
        /// Prefers the last queued bundle whose URL and version are already in Unity's cache;
        /// otherwise it takes the highest Priority, with ties going to the later index. For
        /// example, priorities [2, 5, 5] with nothing cached pick index 2. The chosen entry is
        /// removed from the queue.
        /// </summary>
        private BundleProcessingItem GetNextBundleToProcess()
        {
            int index = _loadingBundles.FindLastIndex(b => Caching.IsVersionCached(b.Url, b.FinalVersion));
            if (index < 0)
            {
	            index = 0;
	            for (int i = 0; i < _loadingBundles.Count; i++)
	            {
	                var item = _loadingBundles[i];
	                if (_loadingBundles[index].Bundle.Priority <= item.Bundle.Priority)
	                {
	                    index = i;
	                }
	            }
	        }

            var nextBundle = _loadingBundles[index];
            _loadingBundles.RemoveAt(index);
            return nextBundle;
        }

        #region Progress

        /// <summary>
        /// Counts the attempt, then decides by round: retry soon by appending to the end, start a
        /// new round by inserting at index 0, or give up through MarkAsError. With the round sizes
        /// below, failures 2, 4 and 5 retry, failures 1 and 3 start a new round, and failure 6
        /// marks the bundle failed.
        /// </summary>
        private void ProcessError(WWW www, string errorMessage = null)
        {
            Processing.Attempts++;

	        string info = String.IsNullOrEmpty(errorMessage) ? www.error : errorMessage;
               Log.InfoFormat("[BM]: Processing error; error = {0}", info);

            if (CanRetryProcessingItem(Processing))
            {
                Log.WarnFormat("[BM]: Bundle '{0}' (v{1}, {2}) failed to be loaded. Start attempt #{3}.\n{4}.",
                    Processing.FinalName, Processing.FinalVersion, Processing.Url, Processing.Attempts + 1, info);
                _loadingBundles.Add(Processing);
            }
            else if (CanAddToNextRoundProcessingItem(Processing))
            {
                Log.ErrorFormat("[BM]: Bundle '{0}' (v{1}, {2}) failed to be loaded. Set lowest priority.\n{3}",
                    Processing.FinalName, Processing.FinalVersion, Processing.Url, info);
                _loadingBundles.Insert(0, Processing);
            }
            else
            {
                Log.WarnFormat("[BM]: Bundle '{0}' (v{1}, {2}) failed to be loaded with {3} attempts. Set flag to Failed. {4}",
                    Processing.FinalName, Processing.FinalVersion, Processing.Url, Processing.Attempts, info);
                MarkAsError(Processing);
            }
        }

        /// <summary>
        /// True while the next attempt stays in the same round; for example Attempts = 2 and 3 are
        /// both round 2.
        /// </summary>
        private bool CanRetryProcessingItem(BundleProcessingItem item)
        {
            return GetProcessingItemRound(item.Attempts) == GetProcessingItemRound(item.Attempts + 1);
        }

        /// <summary>
        /// Rounds are numbered from 1, so rounds 1 and 2 may move on and round 3 is the last.
        /// </summary>
        private bool CanAddToNextRoundProcessingItem(BundleProcessingItem item)
        {
            return GetProcessingItemRound(item.Attempts) < MaxLoadAttemptsRounds;
        }

        /// <summary>
        /// Maps a total attempt count to its round, where round n holds n attempts: 0 gives 0, 1
        /// gives 1, 2 to 3 give 2, 4 to 6 give 3, and 7 to 10 give 4.
        /// </summary>
        private int GetProcessingItemRound(int totalAttempts)
        {
            int part = 1, round = part;
            while (totalAttempts > 0)
            {
                totalAttempts -= round;
                round = ++part;
            }
            return --part;
        }

        /// <summary>
        /// Fails the bundle and flags its items. It then fails every bundle that names it as a
        /// parent, both those downloaded and waiting and those still queued, and raises their
        /// callbacks; parent names are compared without regard to case.
        /// </summary>
        private void MarkAsError(BundleProcessingItem failedItem)
        {
            failedItem.SetFailed();
            _loadedBundles.Add(failedItem);

            foreach (var item in _bundleObjectItems.Values.Where(i => i.Bundle == failedItem.Bundle))
            {
                item.IsError = true;
            }

            foreach (var waiting in _loadedBundles.Where(p => p.IsWaitng()))
            {
                if (waiting.Bundle.ParentBundles == null
                    || !waiting.Bundle.ParentBundles.Exists(n => String.Compare(failedItem.Bundle.Name, n, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    continue;
                }

                var currentWaiting = waiting;
                foreach (var itemWaiting in _bundleObjectItems.Values.Where(item => item.Bundle == currentWaiting.Bundle))
                {
                    itemWaiting.IsError = true;
                }

                AssetBundle cachedAssetBundle;
                // A waiting bundle still holds its downloaded AssetBundle, which is unloaded here
                // because its assets will no longer be extracted.
                if (_cachedAssetBundles.TryGetValue(waiting, out cachedAssetBundle))
                {
                    _cachedAssetBundles.Remove(waiting);
                    cachedAssetBundle.Unload(true);
                }

                waiting.SetFailed();

                waiting.TryRaiseReferencesCallbacks();
            }

            // Walks backwards so that RemoveAt does not shift entries not yet visited.
            for (var i = _loadingBundles.Count - 1; i >= 0; i--)
            {
                var loading = _loadingBundles[i];
                if (loading.Bundle.ParentBundles == null
                    || !loading.Bundle.ParentBundles.Exists(n => String.Compare(failedItem.Bundle.Name, n, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    continue;
                }
                foreach (var itemLoading in _bundleObjectItems.Values.Where(item => item.Bundle == loading.Bundle))
                {
                    itemLoading.IsError = true;
                }

                _loadingBundles.RemoveAt(i);
                _loadedBundles.Add(loading);
                
                loading.SetFailed();

                loading.TryRaiseReferencesCallbacks();
            }
        }

        #endregion Progress
        // Return true if assets successfully loaded, false if validation is failed
        private bool Process(BundleProcessingItem processing, AssetBundle assetBundle, out int count, bool ignoreReferences = false)
        {
            // State comes first: pending parents make the entry waiting, otherwise it becomes
            // loaded. count is the number of manifest assets attempted, including ones that fail
            // to load.
            count = 0;

            if (HasPendingDependencies(processing))
            {
                processing.SetWaitng();
            }
            else if (!processing.IsLoaded())
            {
                processing.SetLoaded();
            }

            // Waiting bundles, and on a normal pass bundles nobody references, are parked in
            // _cachedAssetBundles for GetLoadedObject or ResolveDependecies; an existing key is
            // overwritten.
            if (processing.IsWaitng() || (!ignoreReferences && !processing.GetHasActiveReferences()))
            {
                _cachedAssetBundles[processing] = assetBundle;
                return false;
            }

            foreach (var asset in processing.Bundle.Assets)
            {
                BundleObjectItem bundleItem;
                if (!_bundleObjectItems.TryGetValue(asset.Name, out bundleItem) || bundleItem == null)
                {
                    continue;
                }

                var assetType = asset.Type.ToType();

                count++;
                // The asset name is lower-cased for the bundle lookup, while the table lookup
                // above uses the name as written in the manifest.
                var assetObject = assetBundle.LoadAsset(asset.Name.ToLowerInvariant(), assetType);
                if (!assetObject)
                {
                    Log.ErrorFormat("[BM]: Failed to load asset '{0}' in bundle '{1}' (v{2}) for type '{3}'",
                        asset.Name, processing.Bundle.Name, processing.Bundle.Version, assetType);
                    continue;
                }

                // Atlas assets are expected as a GameObject, and the item stores its UIAtlas
                // component; anything else leaves the item unset.
                if (asset.Type == Bundle.Asset.Types.Atlas)
                {
                    var go = assetObject as GameObject;
                    if (go)
                    {
                        var atlas = go.GetComponent<UIAtlas>();
                        if (atlas)
                        {
                            bundleItem.SetLoadedAsset(atlas);
                        }
                    }
                    continue;
                }

                bundleItem.SetLoadedAsset(assetObject);
            }

            // A bundle that no other bundle lists as a parent is unloaded with false, which frees
            // the bundle but keeps the extracted objects; a parent bundle stays open in
            // _openParentAssetBundles. Parent names are matched exactly here.
            if (_manifest.Bundles.All(b => b.ParentBundles == null || b.ParentBundles.IndexOf(processing.Bundle.Name) < 0))
            {
                // All assets were loaded, unloading AssetBundle, but save all asset objects
                assetBundle.Unload(false);
            }
            else if (!_openParentAssetBundles.Contains(assetBundle))
            {
                _openParentAssetBundles.Add(assetBundle);
            }
            return true;
        }

        /// <summary>
        /// Pending means some parent name still matches a bundle in the download queue, compared
        /// exactly; the running download is already out of the queue.
        /// </summary>
        private bool HasPendingDependencies(BundleProcessingItem processedItem)
        {
            var dependencies = processedItem.Bundle.ParentBundles;
            if (dependencies == null || dependencies.Count == 0 || _loadingBundles.Count == 0)
            {
                return false;
            }

            return dependencies.Any(d => _loadingBundles.Find(lb => lb.Bundle.Name == d) != null);
        }

        /// <summary>
        /// Called after each successful download: every waiting bundle with no parent left in the
        /// queue becomes loaded and is unpacked if referenced, and then its callbacks are raised;
        /// unreferenced ones stay cached for GetLoadedObject.
        /// </summary>
        private void ResolveDependecies()
        {
            foreach (var item in _loadedBundles.Where(b => b.IsWaitng()))
            {
                if (HasPendingDependencies(item))
                {
                    continue;
                }

                item.SetLoaded();

                int count;
                if(Process(item, _cachedAssetBundles[item], out count, false))
                    item.TryRaiseReferencesCallbacks();
            }
        }

        /// <summary>
        /// Runs each frame until the download is done, adding the current download's fraction to
        /// the finished count. With 4 required bundles, 1 in _loadedBundles and the download at
        /// 0.5, Progress becomes 1.5 / 4 = 0.375; it only moves up, and each rise re-dispatches the
        /// progress event.
        /// </summary>
        private IEnumerator ProgressUpdater(WWW www)
        {
            while (!www.isDone)
            {
                CurrentProgress = (int)(www.progress * 100);
                var error = www.error;
                if (_totalObjects != 0)
                {
                    float progress = (_loadedBundles.Count + www.progress) / _totalObjects;
                    if (progress > Progress)
                    {
                        Progress = progress;
                        StaticEvent.DispatchEnqueue(_currentEvent);
                    }
                }

                // Send to 'Main Thread' information about broken data
                // to log it and forcibly release all bad objects.
                if (!String.IsNullOrEmpty(error))
                {
                    // The message is kept because the WWW is disposed next; ProcessBundleLoading
                    // reads it after its yield on the download ends.
                    _errorForDisposedWWW = error;
                    www.Dispose();
                    yield break;
                }
                yield return null;
            }
        }
    }
}
