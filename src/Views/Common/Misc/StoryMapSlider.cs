using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Cameras;
using Assets.Views.Common.Utils;
using Assets.Views.Controls;
using Assets.Views.Controls.SideMissions;
using UnityEngine;

namespace Assets.Views.Common.Misc
{
    /// <summary>
    /// Класс отображения карты с элементами
    /// Содержит фон карты контейнер с элементами и камер для перетаскивания
    /// создает и добавляет фоны при перетаскивании камерой
    /// создает и добавляет элементы при перетаскивании камерой
    /// </summary>
    public class StoryMapSlider : NguiItemDataContext
    {
        public StoryMapView View;

        /// <summary>
        /// Камера для перетаскивания компонентов
        /// </summary>
        public UIDraggableCamera SliderCamera;

        public DragCamera DragCamera;

        /// <summary>
        /// контейнер для элементов фона
        /// </summary>
        public UIWidget BackgroundContainer;

        /// <summary>
        /// контейнер для элементов геймплея
        /// </summary>
        public UIWidget ItemsContainer;

        /// <summary>
        /// контейнер с фоном и элементами
        /// </summary>
        public UIWidget Map;

        /// <summary>
        /// Контейнер перетаскиваемых объектов
        /// </summary>
        public UIWidget MainContainer;

        /// <summary>
        /// префабы для элементов геймплея
        /// </summary>
        public List<GameObject> ItemsPartsPrefabs;

        /// <summary>
        /// префаб фона
        /// </summary>
        public GameObject BackgroundPrefab;

        /// <summary>
        /// Аниматор для перетаскивания камеры
        /// </summary>
        public TweenPosition Tweener;

        /// <summary>
        /// Виджет ограничивающий перетаскивание 
        /// </summary>
        public UIWidget ConstraintWidget;

        /// <summary>
        /// Виджет который отображается
        /// </summary>
        public UIWidget CameraWidget;

        /// <summary>
        /// Смещение верха контейнера от верха перемещаемой карты
        /// </summary>
        public int TopOffset = 260;

        private float _cameraYposition;

        /// <summary>
        /// Высота перетаскиваемой карточки
        /// </summary>
        private float _mainHeight;

        /// <summary>
        /// Объекты созданные из префабов
        /// </summary>
        private List<GameObject> _loadedObjects = new List<GameObject>();

        /// <summary>
        /// Количество элементов поиска префаба геймплея
        /// </summary>
        private int _partsAmount = 0;

        /// <summary>
        /// Загруженные объекты фона и геймплея
        /// </summary>
        private readonly List<UIWidget> _loadedBackgrounds = new List<UIWidget>();

        private readonly List<UIWidget> _loadedItemsParts = new List<UIWidget>();

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Exposed in the editor context menu so Start can be run by hand.
        /// </summary>
        [ContextMenu("test")]
        protected void Start()
        {
            if (View == null)
            {
                Log.Debug("View is null");
                return;
            }

            if (ItemsContainer == null || BackgroundContainer == null)
            {
                Log.Debug("Container is null");
                return;
            }

            if (MainContainer == null)
            {
                Log.Debug("MainContainer is null");
                return;
            }

            if (DragCamera == null)
            {
                Log.Debug("DragCamera is null");
                return;
            }

            if (Map == null)
            {
                Log.Debug("Map is null");
                return;
            }

            if (SliderCamera == null)
            {
                Log.Debug("SliderCamera is null");
                return;
            }

            // Stored camera position lets Update react only to actual movement.
            _cameraYposition = SliderCamera.transform.localPosition.y;
            _mainHeight = MainContainer.localSize.y;
            StartCoroutine(FocusOnItem());
        }

        /// <summary>
        /// Yields one frame and does nothing else.
        /// </summary>
        private IEnumerator FocusOnItem()
        {
            yield return null;
        }

        private void MoveCameraToItem(Transform cameraTransfrom, Vector3 targetPosition)
        {
            // from and to are world positions, so worldSpace must be on for the tween to match
            // them.
            Tweener.worldSpace = true;
            Tweener.from = cameraTransfrom.position;
            Tweener.enabled = true;
            Tweener.to = targetPosition;
            // ResetToBeginning before PlayForward restarts from the new from value, even if a
            // previous tween already ended.
            Tweener.ResetToBeginning();
            Tweener.PlayForward();
        }

        /// <summary>
        /// создает части геймплея для первого кадра и создает фоны до границы контейнера отображения карты
        /// </summary>
        private void CreateItemsAndBackground()
        {
            // Do-while adds at least one part; AddMapItemPrefab returns without adding when the
            // count already equals _partsAmount, and on a missing prefab the count doesn't grow,
            // so this loop would not end.
            do
            {
                AddMapItemPrefab();
            } while (_loadedItemsParts.Count < _partsAmount);
            
            do
            {
                AddNewBackgroundPrefab();
                // Stop once the background covers both the visible card and all loaded items.
                if (BackgroundContainer.localSize.y >= _mainHeight  &&
                     BackgroundContainer.localSize.y >= ItemsContainer.localSize.y) break;
            } while (_loadedItemsParts.Count <= _partsAmount);
        }

        /// <summary>
        /// Возвращает индекс стартового префаба по стартовому индексу элемента
        /// </summary>
        /// <param name="startItemIndex"></param>
        /// <returns></returns>
        public static int GetStartPrefabIndex(int startItemIndex)
        {
            var result = 0;
            for (int i = 0; i < StoryMapHelper.LevelUpLabelRangeValue.Count; i++)
            {
                // Picks the last section whose start is at or below the item index. Example: 20
                // gives section 2 (start 17); a negative index gives 0.
                if (StoryMapHelper.LevelUpLabelRangeValue[i] <= startItemIndex)
                {
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Возвращает префаб по индексу
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private GameObject GetItemGameObject(int index)
        {
            if (_loadedObjects == null)
            {
                _loadedObjects = new List<GameObject>();
            }

            // _loadedObjects is kept aligned with prefab indexes, so a cached entry is returned
            // only when the slot at index is already filled.
            if (_loadedObjects.Count > index && _loadedObjects[index] != null)
            {
                return _loadedObjects[index];
            }

            if (ItemsPartsPrefabs == null || !ItemsPartsPrefabs.Any() || index >= ItemsPartsPrefabs.Count)
            {
                Log.Debug("Suitable ItemsPartsPrefabs wasn't found StoryMapSlider");
                return null;
            }

            var prefabObject = ItemsPartsPrefabs[index];
            if (prefabObject != null)
            {
                while (_loadedObjects.Count <= index)
                {
                    _loadedObjects.Add(null);
                }
                _loadedObjects[index] = prefabObject;
                return prefabObject;
            }

            Log.Debug("Prefab is null");
            return null;
        }

        /// <summary>
        /// Возвращает объект фона
        /// </summary>
        /// <returns></returns>
        private GameObject GetBackgroundObject()
        {
            if (BackgroundPrefab != null)
            {
                return BackgroundPrefab;
            }
            Log.Debug("Background Prefab is null");
            return null;
        }

        /// <summary>
        /// Добавляет элементы геймплея
        /// </summary>
        private void AddMapItemPrefab()
        {
            // _partsAmount caps how many sections are created.
            if (_loadedItemsParts.Count == _partsAmount) return;

            var partsAmount = _loadedItemsParts.Count;

            // Section order comes from PrefabIndexesUsage; sections past its end reuse prefab 0.
            var prefabIndex = StoryMapHelper.PrefabIndexesUsage.Count > partsAmount
                ? StoryMapHelper.PrefabIndexesUsage[partsAmount]
                : 0;

            var prefab = GetItemGameObject(prefabIndex);
            if (prefab == null) return;

            var item = ItemsContainer.gameObject.AddChildWithInit(prefab);
            if (item == null) return;

            var widget = item.GetComponent<UIWidget>();
            if (widget == null) return;
            // Position is computed before the container grows, so the new part lands below the
            // existing ones.
            var position = StoryMapHelper.GetObjectPosition(_loadedItemsParts, ItemsContainer);
            item.transform.localPosition = position;

            item.transform.parent = ItemsContainer.transform;

            // The first part sets the height outright instead of adding to the container's initial
            // size.
            var height = _loadedItemsParts.Any()
                ? (int)(ItemsContainer.localSize.y + widget.localSize.y)
                : (int)widget.localSize.y;

            ItemsContainer.SetDimensions((int)ItemsContainer.localSize.x, height);
            // Map grows by the same part height to keep the scroll area matching the items.
            Map.SetDimensions((int)Map.localSize.x, (int)Map.localSize.y + (int)widget.localSize.y);

            _loadedItemsParts.Add(widget);
            var script = item.GetComponent<StoryMapPart>();
            if (script == null)
            {
                Log.Debug("there is no StoryMapPart attached to item");
                return;
            }

            // partsAmount is the count before adding, so it equals this section's zero-based
            // index.
            script.Set(View, partsAmount, DragCamera);
        }

        /// <summary>
        /// добавление префаба фона
        /// </summary>
        private void AddNewBackgroundPrefab()
        {
            var background = GetBackgroundObject();
            if (background == null) return;

            var backgroundObject = BackgroundContainer.gameObject.AddChildWithInit(background);
            if (backgroundObject == null) return;

            var widget = backgroundObject.GetComponent<UIWidget>();
            if (widget == null)
            {
                Log.Debug("background Item has no UIWidget");
                return;
            }

            var position = StoryMapHelper.GetObjectPosition(_loadedBackgrounds, BackgroundContainer);
            backgroundObject.transform.localPosition = position;

            backgroundObject.transform.parent = BackgroundContainer.transform;
            // Backgrounds stretch horizontally to the container, keeping their own height.
            StoryMapHelper.SetBackgroundAnchors(widget, BackgroundContainer.transform);

            var height = _loadedBackgrounds.Any()
                ? (int)(BackgroundContainer.localSize.y + widget.localSize.y)
                : (int)widget.localSize.y;

            BackgroundContainer.SetDimensions((int)BackgroundContainer.localSize.x, height);
            _loadedBackgrounds.Add(widget);
        }

        /// <summary>
        /// Проверяет текущую позицию камеры и добавляет префаб(фон либо геймплей) в зону прокруски
        /// </summary>
        protected void Update()
        {
            var cameraPosition = SliderCamera.transform.localPosition.y;

            // Skips work when the camera hasn't moved.
            if (System.Math.Abs(cameraPosition - _cameraYposition) <= Constants.DoubleEpsilon) return;

            _cameraYposition = cameraPosition;

            var allLoaded = _loadedItemsParts != null && _loadedItemsParts.Count >= _partsAmount;
            if (!StoryMapHelper.CheckWiggetFitsCamera(ItemsContainer, SliderCamera) && !allLoaded)
            {
                AddMapItemPrefab();
            }

            if (!StoryMapHelper.CheckWiggetFitsCamera(BackgroundContainer, SliderCamera))
            {
                // Background is only added while it is shorter than the items, so it never runs
                // past the map content.
                if(BackgroundContainer.localSize.y < ItemsContainer.localSize.y)
                    AddNewBackgroundPrefab();
            }
        }
    }
}
