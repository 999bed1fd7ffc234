/*
 * Draws a scrolling coordinate ruler along one axis of the global map. Once a switch to the map
 * scene finds the map view and its sector camera, each Update recomputes pixels per world unit and
 * item widths. It then fades the ruler in, slides the items by the map's scroll remainder and
 * labels them with coordinates aligned to a zoom-dependent step. Surplus items are deactivated
 * into a cache and reused before new ones are made.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.GlobalMap;

using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Rulers
{
    public class GlobalMapRulerController : MonoBehaviour
    {
        const int ZoomRangeSmall = 5;
        const int ZoomRangeLarge = 3;
        const float ZoomRangeFringe = 0.5f;
        const int ExtraItems = 2;

        public enum TargetProperty
        {
            X,
            Y
        }

        public float HideDelay = 3;
        public UIWidget Container;
        public GameObject Template;
        public TargetProperty Type;
        public float LabelVisibilityOffset;
        public TweenAlpha Tween;

        private GlobalMapViewTdr _mapView;
        private Camera _draggableCameraComponent;
        private float _draggableScale;
        private readonly List<GlobalMapRulerItem> _cache = new List<GlobalMapRulerItem>();
        private readonly List<GlobalMapRulerItem> _items = new List<GlobalMapRulerItem>();
        private bool _visible;
        private GlobalMapContext.GlobalMapStates _globalMapCurrentState;
        private float _screenScale = 1;
        private float _cellSize;

        void Awake()
        {
            // World units per grid step; for example, a tile size of 300 over a grid step of 10
            // gives 30.
            _cellSize = (float)StaticData.Current.MapData.TileSize / StaticData.Current.MapData.GridStep;
        }

        void OnEnable()
        {
            AppViewModel.OnSceneSwitched += AppViewModelOnOnSceneSwitched;
        }

        private void OnDisable()
        {
            AppViewModel.OnSceneSwitched -= AppViewModelOnOnSceneSwitched;
        }

        private void AppViewModelOnOnSceneSwitched(SceneId sceneId)
        {
            // Only the first switch to the map scene looks up the view. A GlobalMapViewTdr must
            // exist by then, because its chunks controller is read at once.
            if (sceneId != SceneId.Map || _mapView != null)
            {
                return;
            }
            _mapView = GameObject.FindObjectOfType<GlobalMapViewTdr>();
            _draggableCameraComponent = _mapView.ChunksController.View.SectorCamera;
        }

        void Start()
        {
            // Starts transparent; Show's tween fades it in on the first Update.
            Container.alpha = 0f;
        }

        private void UpdateScale()
        {
            float currentScale = _mapView.ChunksController.View.draggableCamera.scale.x;

            switch (Type)
            {
                case TargetProperty.X:
                    Vector3 TempA = _draggableCameraComponent.ViewportToWorldPoint(new Vector3(1, 0, _draggableCameraComponent.transform.localPosition.z));
                    Vector3 TempB = _draggableCameraComponent.ViewportToWorldPoint(new Vector3(0, 0, _draggableCameraComponent.transform.localPosition.z));
                    // Pixels across the camera divided by the world distance between the two
                    // viewport edges gives the factor that converts world sizes to item pixels.
                    _screenScale = _draggableCameraComponent.pixelWidth / (TempB.x - TempA.x);
                    break;
                case TargetProperty.Y:
                    TempA = _draggableCameraComponent.ViewportToWorldPoint(new Vector3(0, 1, _draggableCameraComponent.transform.localPosition.z));
                    TempB = _draggableCameraComponent.ViewportToWorldPoint(new Vector3(0, 0, _draggableCameraComponent.transform.localPosition.z));
                    _screenScale = _draggableCameraComponent.pixelHeight / (TempB.y - TempA.y);
                    break;
            }
            _draggableScale = currentScale;

            for (int i = 0, imax = _items.Count; i < imax; i++)
            {
                // Uses the same 0.5 threshold as ZoomRangeFringe in UpdateRuler, so widths and
                // steps switch together. Example: cell 30, screen scale 2, zoomed in gives 30*5*2
                // = 300 pixels.
                if (_draggableScale > 0.5f)
                {
                    _items[i].Width = (int) (_cellSize*ZoomRangeSmall*_screenScale);
                }
                else
                {
                    _items[i].Width = (int)(_cellSize * ZoomRangeLarge * _screenScale);
                }
            }
        }

        private void UpdateRuler()
        {
            _globalMapCurrentState = (GlobalMapContext.GlobalMapStates)AppViewModel.SceneManager.MapSceneContext.GlobalMap.GlobalMapMode.Value;

            Show();

            float draggablePosition = 0;
            float targetPosition = 0;

            switch (Type)
            {
                case TargetProperty.X:
                    draggablePosition = _mapView.ChunksController.View.transform.localPosition.x;
                    // Normal mode reads the coordinate from the chunks controller; every other
                    // mode reads it from the emitter tiles controller.
                    targetPosition = _globalMapCurrentState == GlobalMapContext.GlobalMapStates.Normal ? _mapView.ChunksController.GetCurrentPosition().X : _mapView.EmitterTilesController.GetCurrentPosition().X;
                    break;
                case TargetProperty.Y:
                    draggablePosition = _mapView.ChunksController.View.transform.localPosition.y;
                    targetPosition = _globalMapCurrentState == GlobalMapContext.GlobalMapStates.Normal ? _mapView.ChunksController.GetCurrentPosition().Y : _mapView.EmitterTilesController.GetCurrentPosition().Y;
                    break;
            }

            float currentWidthStep = _draggableScale > ZoomRangeFringe ? _cellSize * ZoomRangeSmall : _cellSize * ZoomRangeLarge;

            // The remainder of the scroll within one step lets items slide smoothly and jump back
            // a full step at each boundary, so the row looks continuous.
            float clampedPosition = draggablePosition % (currentWidthStep);

            int currentStep = _draggableScale > ZoomRangeFringe ? ZoomRangeSmall : ZoomRangeLarge;
            // The int cast truncates before the remainder. Target 47 at step 5 gives 2, so labels
            // land on multiples of 5.
            int clampedValue = (int) targetPosition % currentStep;


            // The container width in items plus four spares covers partial items at both ends;
            // 1200 pixels over 300-pixel items gives 8.
            int totalCount = (int) (Container.width/(currentWidthStep*_screenScale)) + 4;
            EnsureItemsCount(totalCount);

            for (int i = 0, imax = _items.Count; i < imax; i++)
            {
                GlobalMapRulerItem current = _items[i];
                // Item i sits i minus one widths from the container's left edge, shifted back by
                // the scroll remainder in pixels.
                var position = (i - 1)*current.Width - clampedPosition*_screenScale - (current.Width/2f) - Container.width/2f;
                current.transform.localPosition = new Vector2(position, current.transform.localPosition.y);
                // The middle item shows the aligned target, and its neighbours step by
                // currentStep: with 8 items and target 47 at step 5, item 4 shows 45, item 5 shows
                // 50 and item 3 shows 40.
                current.Value = (int)(targetPosition + ((i - _items.Count / 2) * currentStep) - clampedValue);
            }
        }

        private void Update()
        {
            // Waits until the view and camera are found. UpdateScale runs first because
            // UpdateRuler reads the scale and item widths it sets.
            if (_mapView == null || !gameObject.activeInHierarchy || !gameObject.activeSelf || !_draggableCameraComponent)
            {
                return;
            }
            UpdateScale();
            UpdateRuler();

        }

        private void EnsureItemsCount(int count)
        {
            while (_items.Count > count)
            {
                RemoveItem(_items.Count - 1);                
            }

            while (_items.Count < count)
            {
                InstantiateItem();
            }
        }

        private void InstantiateItem()
        {
            GlobalMapRulerItem current;

            // Reuses the most recently cached item before instantiating a child from Template,
            // which must carry a GlobalMapRulerItem.
            if (_cache.Count == 0)
            {
                var instance = NGUITools.AddChild(gameObject, Template);
                current = instance.GetComponent<GlobalMapRulerItem>();
            }
            else
            {
                int lastIndex = _cache.Count - 1;
                current = _cache[lastIndex];
                _cache.RemoveAt(lastIndex);
                current.gameObject.SetActive(true);
            }



            _items.Add(current);
        }

        private void RemoveItem(int index)
        {
            GlobalMapRulerItem current = _items[index];
            _items.RemoveAt(index);

            current.gameObject.SetActive(false);
            _cache.Add(current);
        }

        private void Show()
        {

            // Plays the fade-in once; later calls return early because _visible stays true.
            if(_visible)
                return;
            _visible = true;
            Tween.PlayForward();
        }

        
    }
}
