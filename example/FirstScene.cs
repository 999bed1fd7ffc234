// The start example's first scene: what the engine builds from the game's build and first scene
// before its first frame: the string tables, the sector passability grid and the prefabs of its
// Resources, the content of the scenes that AppView loads (each the game's own scene views on
// blank objects), and the loading scene with the `_AppView` object, whose AppView gets the
// settings and the serialized fields (its bundle and web texture managers, on child objects)
// that the scene gives it before it wakes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Assets.Model.Base;
using Assets.Model.Base.Common.Settings;
using Assets.ViewModel.Base.Common.Config;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.Views.Base;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Common.Binding.UI.Activity;
using Assets.Views.Base.Common.Bundles;
using Assets.Views.Base.Common.Cameras;
using Assets.Views.Base.Common.WebTexture;
using Assets.Views.Base.Controls;
using Assets.Views.Base.Controls.LoadingScene;
using Assets.Views.Base.Controls.MainScene.Map.Controls;
using Assets.Views.Base.Controls.MainScene.Map.Towers;
using Assets.Views.Base.Controls.MainScene.Navigation;
using Assets.Views.Base.Controls.MainScene.Notification;
using Assets.Views.Base.Controls.MainScene.Sector;
using Assets.Views.Base.Controls.MainScene.Sector.Building;
using Assets.Views.Base.Controls.MapScene;
using Assets.Views.Base.Controls.UIScene;
using Assets.Views.Base.GlobalMap;
using Assets.Views.Base.Wizard2;
using Assets.Views.Base.Wizard2.UI;
using Assets.Views.Common.Buttons;
using Assets.Views.Common.Cameras;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class FirstScene
    {
        /// <summary>
        /// The grid's file, from src/Resources, beside the example's build.
        /// </summary>
        private const string PassabilityFile = "Config/sector_passability.txt";

        /// <summary>
        /// How many notices the HUD shows at once.
        /// </summary>
        private const int NoticesShown = 3;

        public static AppView Load()
        {
            // The game's string tables (Resources/Strings/<language>) do not ship: empty ones.
            foreach (var language in LanguageHelper.Languages)
            {
                var name = new CultureInfo(language.ToLocale()).TwoLetterISOLanguageName;
                EngineLoop.AddResource("Strings/" + name, new TextAsset(string.Empty) { name = name });
            }

            // No art ships either: the layers' camera, and for each form and popup view of the
            // game's views a blank prefab holding just that view, where the form and popup
            // managers load it from.
            EngineLoop.AddResource("Prefabs/Controls/UICamera", new GameObject("UICamera"));
            foreach (var type in typeof(AppView).Assembly.GetTypes())
            {
                if (!type.IsAbstract && type.Namespace != null && type.Namespace.StartsWith("Assets.Views") && typeof(MonoBehaviour).IsAssignableFrom(type) && (typeof(IForm).IsAssignableFrom(type) || typeof(IPopup).IsAssignableFrom(type)))
                {
                    AddViewPrefab(type);
                }
            }

            // The map's chunks draw each tile of the static map with the prefab of its id (which
            // the prefab's tile view holds): a blank one for the tile that the shipped static map
            // uses.
            AddTilePrefab(0);

            // The sector's passability grid ships with the game's code, as the text asset that the
            // sector reads from Resources.
            EngineLoop.AddResource(Constants.SectorPassabilityRelativeFilePath, new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, PassabilityFile))) { name = "sector_passability" });

            // The engine's scenes are not written here either: each scene that AppView loads gets
            // the game's own scene views on blank objects, as its scene file would hold them. The
            // loading scene, the first, holds the `_AppView` object before its views; the object
            // stays through the later loads of the scene (it is not destroyed on load), which bring
            // the views alone.
            AppView appView = null;
            SceneManager.SetSceneContent(AppView.LoadingSceneName, () =>
            {
                if (appView == null)
                {
                    appView = CreateAppView();
                }
                LoadingScene();
            });
            SceneManager.SetSceneContent(AppView.MainSceneName, MainScene);
            SceneManager.SetSceneContent(AppView.UiSceneName, UiScene);
            SceneManager.SetSceneContent(AppView.MapSceneName, MapScene);

            SceneManager.LoadScene(AppView.LoadingSceneName);
            EngineLoop.Step();
            return appView;
        }

        private static AppView CreateAppView()
        {
            var appObject = new GameObject(AppView.ObjectName);
            appObject.SetActive(false);

            var appView = appObject.AddComponent<AppView>();
            appView.AppConfig = new AppConfig();
            SetSerializedField(appView, "_bundles", Child<BundleManager>(appObject));
            SetSerializedField(appView, "_webTextures", Child<WebTextureManager>(appObject));

            appObject.SetActive(true);
            return appView;
        }

        /// <summary>
        /// The loading scene: the root with its UIRoot, which the layers look for while loading,
        /// the loading state and the bundles' loading progress.
        /// </summary>
        private static void LoadingScene()
        {
            var root = Root("UI Root");
            root.AddComponent<UIRoot>();
            Child<LoadingStateView>(root);
            Child<LoadingProgress>(root);
            root.SetActive(true);
        }

        /// <summary>
        /// The main scene: its view, which opens the sector, the sector's view with its cameras
        /// and the binding that places the buildings, and the wizards' manager, with no wizards
        /// (their steps are scene data, which is not written).
        /// </summary>
        private static void MainScene()
        {
            var root = Root("MainScene");
            root.AddComponent<MainSceneView>();
            var templates = Templates(root);

            var sectorObject = Blank("Sector", root);
            var sector = sectorObject.AddComponent<SectorView>();
            var camera = Blank("SectorCamera", sectorObject);
            camera.AddComponent<Camera>();
            var draggable = camera.AddComponent<DraggableCamera>();
            var zoom = camera.AddComponent<ZoomCameraOrthogonal>();
            zoom.DragToUpdate = draggable;
            sector.SectorCameraZoom = zoom;
            sector.DragCamera = Child<DragCamera>(sectorObject);
            sector.DragCamera.draggableCamera = draggable;
            sector.CameraConstrainControl = Child<SectorCameraDynamicConstrain>(sectorObject);
            sector.CameraConstrainControl.TargetCamera = draggable;

            var binding = Child<SectorBinding>(sectorObject);
            binding.View = sector;
            binding.SectorWidget = Child<UIWidget>(sectorObject);
            binding.SectorDragCamera = sector.DragCamera;
            binding.SectorZoomCamera = zoom;
            binding.BuildingsContainer = Blank("Buildings", sectorObject);
            binding.TreasureContainer = Blank("Treasures", sectorObject);
            binding.SectorBuildingPrefab = BuildingTemplate(templates);
            binding.SectorTreasurePrefab = Child<SectorTreasureView>(templates).gameObject;
            // The tutorial's marker, which the binding puts on the buildings that the tutorial
            // points at (its root marks it as there).
            binding.SectorBuildingTutorialPrefab = Child<WizardViewActivity>(templates).gameObject;
            // A building's details (its selection frame), one for each kind of building context.
            binding.BuildingDetailsTemplates = new List<GameObject>();
            foreach (var kind in Enum.GetValues(typeof(SectorBuildingContext.SectorBuildingContextType)))
            {
                binding.BuildingDetailsTemplates.Add(DetailsTemplate(templates));
            }
            sector.Sector = binding;
            root.SetActive(true);

            Root("WizardManager").AddComponent<WizardManager>().gameObject.SetActive(true);
        }

        /// <summary>
        /// A building on the sector: its view, with the building's image (a sprite and the
        /// handler of presses and drags on its collider).
        /// </summary>
        private static GameObject BuildingTemplate(GameObject templates)
        {
            var view = Child<SectorBuildingView>(templates);
            var image = Child<SectorBuildingImage>(view.gameObject);
            SetSerializedField(image, "StaticSprite", Child<UISprite>(image.gameObject));
            var handler = Child<DragHandler>(image.gameObject);
            handler.gameObject.AddComponent<BoxCollider>();
            SetSerializedField(image, "ClickHandler", handler);
            view.Building = image;
            return view.gameObject;
        }

        /// <summary>
        /// A building's details, with the frame it shows while the building is moved (the frame
        /// holds its arrows where the details look for them).
        /// </summary>
        private static GameObject DetailsTemplate(GameObject templates)
        {
            var details = Child<SectorBuildingDetailsComponent>(templates);
            var frame = Child<UIWidget>(templates);
            Blank("ArrowsContainer", Blank("SelectionContainer", frame.gameObject));
            details.SelectionContainerPrefab = frame;
            return details.gameObject;
        }

        /// <summary>
        /// The UI scene over the sector and the map: the root with its UIRoot, under which the
        /// layers are made, the scene's view, and the HUD's views.
        /// </summary>
        private static void UiScene()
        {
            var root = Root("UI Root");
            root.AddComponent<UIRoot>();
            root.AddComponent<UISceneView>();
            Child<TopMenuView>(root);
            Child<HeaderResourcesView>(root);
            Child<SectorTopPanelView>(root);
            Child<MapTopPanelView>(root);
            Child<MapNavigationView>(root);
            Child<MapPosView>(root);
            Child<BottomMenuView>(root);
            Child<BuildingMenuView>(root);
            Child<ActionPanelView>(root);
            Child<NavigationCalculatorView>(root);

            // The notices rise in their container, each a copy of the notice template.
            var notifications = Child<NotificationView>(root);
            Blank("Container", notifications.gameObject);
            var notice = Child<Notification>(Templates(root));
            notice.gameObject.AddComponent<UIWidget>();
            // The notice's rise and fade, idle until it moves or hides, tell it when they end, as
            // its scene's tweens do.
            var rise = notice.gameObject.AddComponent<TweenPosition>();
            rise.onFinished.Add(new EventDelegate(notice, "OnMovingFinished"));
            rise.enabled = false;
            var fade = notice.gameObject.AddComponent<TweenAlpha>();
            fade.onFinished.Add(new EventDelegate(notice, "OnHidingFinished"));
            fade.enabled = false;
            notifications.Template = notice.gameObject;
            notifications.NotificationCount = NoticesShown;
            root.SetActive(true);
        }

        /// <summary>
        /// The map scene: its view, which enables the map's context and the global map, the map's
        /// navigation view, and the global map's view, which moves the map to the context's place
        /// and asks the server for the map around it. The scene's root is saved inactive: AppView
        /// activates it when it switches to the map (and deactivates the main scene's), so the map
        /// wakes only then.
        /// </summary>
        private static void MapScene()
        {
            var root = Root("MapScene");
            root.AddComponent<MapSceneView>();
            Child<GlobalMapNavigationView>(root);
            var templates = Templates(root);

            // The map camera (orthographic, a unit a pixel of the screen) is dragged by the drag
            // camera on it; the shown map's controller moves it to the map's place and tells the
            // view the rect it sees: the chunks' controller in the normal mode, the towers map's
            // tiles in the towers mode.
            var map = Child<GlobalMapViewTdr>(root);
            var camera = Child<Camera>(map.gameObject);
            camera.orthographic = true;
            camera.orthographicSize = Screen.height / 2f;
            camera.gameObject.AddComponent<UICamera>();
            var drag = camera.gameObject.AddComponent<DragCamera>();
            drag.draggableCamera = camera.gameObject.AddComponent<DraggableCamera>();
            drag.SectorCamera = camera;
            map.MapCamera = camera;

            map.ChunksController = Child<MapChunksController>(map.gameObject);
            map.ChunksController.View = drag;
            var chunk = Child<ChunkControlView>(templates);
            chunk.DevelopmentMode = new ChunkControlView.DevelopmentModeParams();
            chunk.gameObject.AddComponent<UIWidget>();
            map.ChunksController.ChunkTemplate = chunk.gameObject;
            var towers = Blank("TowersMap", map.gameObject);
            map.EmitterTilesController = Child<MapTilesController>(towers);
            map.EmitterTilesController.View = drag;
            // The towers map's tiles: copies of a blank tile view with its sprite renderer, and a
            // blank sprite for each of the two tiles of its checker pattern.
            var tile = Child<GlobalMapTileView>(templates);
            tile.SpriteTarget = Child<SpriteRenderer>(tile.gameObject);
            map.EmitterTilesController.TileTemplate = tile.gameObject;
            map.EmitterTilesController.TileSprites = new List<Sprite> { BlankSprite(), BlankSprite() };

            // The map's mode shows one of its maps, the other hidden as the scene wakes: the
            // chunks' (with their layers) in the normal mode, the towers map in the towers mode.
#pragma warning disable CS0612 // the scene's binding, which the game's code marks obsolete
            var mode = Child<ActivityManagerBinding>(map.gameObject);
#pragma warning restore CS0612
            mode.Path = new BindingPath("GlobalMapMode");
            mode.Targets = new List<GameObject> { map.ChunksController.gameObject, towers };

            // The layers, each on its controller's map, copy a blank element for each sector,
            // location, tower, unit and wonder; the towers' pins lie on the towers map.
            map.Sectors = Layer<GlobalMapSectorsLayer>(map, templates, typeof(GlobalMapSectorElementView), map.ChunksController);
            map.Raids = Layer<GlobalMapRaidsLayer>(map, templates, typeof(GlobalMapRaidElementView), map.ChunksController);
            map.Mines = Layer<GlobalMapMinesLayer>(map, templates, typeof(GlobalMapMineElementView), map.ChunksController);
            map.Monsters = Layer<GlobalMapMonstersLayer>(map, templates, typeof(GlobalMapMonsterElementView), map.ChunksController);
            map.Emitters = Layer<GlobalMapEmittersLayer>(map, templates, typeof(GlobalMapEmitterElementView), map.ChunksController);
            map.EmittersX3 = Layer<GlobalMapEmittersLayer>(map, templates, typeof(GlobalMapEmitterElementView), map.EmitterTilesController);
            map.Units = Layer<GlobalMapUnitsLayer>(map, templates, typeof(GlobalMapUnitElementView), map.ChunksController);
            map.Wonder = Layer<GlobalMapWonderLayer>(map, templates, typeof(GlobalMapWonderElementView), map.ChunksController);
            map.TowerLocationsArea = Child<GlobalMapTowerLocationsAreaController>(map.gameObject);

            // The tower areas are painted on the towers map as one mesh of hexagons (copies of a
            // blank template) with its border (a blank material), the alliances taking the colours
            // in turn.
            var areas = Child<HexagonMap>(map.EmitterTilesController.gameObject);
            areas.Template = Child<Hexagon>(templates);
            areas.BorderRender = Child<BorderRender>(areas.gameObject);
            areas.BorderRender.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
            map.TowerLocationsArea.Map = areas;
            map.TowerLocationsArea.AllianceColors = map.TowerLocationsArea.gameObject.AddComponent<ColorList>();
            map.TowerLocationsArea.AllianceColors.Colors.AddRange(new[] { Color.red, Color.green });
        }

        /// <summary>
        /// A layer of the global map, placing copies of a blank element of its view on its
        /// controller's map.
        /// </summary>
        private static T Layer<T>(GlobalMapViewTdr map, GameObject templates, Type elementView, MapBaseController controller) where T : MonoBehaviour
        {
            var layer = Child<T>(controller.gameObject);
            var element = Blank(elementView.Name, templates);
            element.AddComponent(elementView);
            SetSerializedField(layer, "ElementTemplate", element);
            SetSerializedField(layer, "ChunksController", controller);
            SetSerializedField(layer, "GlobalMapCamera", map.MapCamera);
            return layer;
        }

        /// <summary>
        /// An inactive root object of the scene being built: its components wake when the scene
        /// activates it, once all of them are there.
        /// </summary>
        private static GameObject Root(string name)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            return root;
        }

        private static GameObject Blank(string name, GameObject parent)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        /// <summary>
        /// The scene's inactive holder of templates: they do not wake there, while their copies,
        /// active as the templates are, wake where their owners put them.
        /// </summary>
        private static GameObject Templates(GameObject root)
        {
            var templates = Blank("Templates", root);
            templates.SetActive(false);
            return templates;
        }

        private static void AddViewPrefab(Type viewType)
        {
            var prefab = new GameObject(viewType.Name);
            prefab.SetActive(false);
            var view = prefab.AddComponent(viewType);
            var form = view as IForm;
            var path = form != null ? "Prefabs/Forms/" + form.Type : "Prefabs/Popups/" + ((IPopup)view).Type;
            EngineLoop.AddResource(path.Replace("_", "/"), prefab);
            prefab.SetActive(true);
        }

        private static void AddTilePrefab(int id)
        {
            var prefab = new GameObject("MapX1_plane" + id.ToString("D2"));
            prefab.AddComponent<ChunkTileView>().DefaultId = id;
            EngineLoop.AddResource("3dModels/MapX1/" + prefab.name, prefab);
        }

        private static Sprite BlankSprite()
        {
            return Sprite.Create(new Texture2D(1, 1, TextureFormat.RGB24, false), new Rect(0, 0, 1, 1), Vector2.zero);
        }

        private static T Child<T>(GameObject parent) where T : Component
        {
            var child = new GameObject(typeof(T).Name);
            child.transform.SetParent(parent.transform);
            return child.AddComponent<T>();
        }

        /// <summary>
        /// A private field marked [SerializeField], set as the engine sets it from the scene.
        /// </summary>
        private static void SetSerializedField(object target, string name, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
        }
    }
}
