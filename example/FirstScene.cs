// The start example's first scene: what the engine builds from the game's build and first scene
// before its first frame: the string tables and prefabs of its Resources, and the loading scene
// with the `_AppView` object, whose AppView gets the settings and the serialized fields (its
// bundle and web texture managers, on child objects) that the scene gives it before it wakes.
using System;
using System.Globalization;
using System.Reflection;
using Assets.Model.Base.Common.Settings;
using Assets.ViewModel.Base.Common.Config;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.Views.Base;
using Assets.Views.Base.Common.Bundles;
using Assets.Views.Base.Common.WebTexture;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class FirstScene
    {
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

            // The engine's scenes are not written here either: the UI scene and the loading scene
            // get only the blank root object with its UIRoot that the layers look for in them when
            // they load.
            SceneManager.SetSceneContent(AppView.UiSceneName, () => new GameObject("UI Root").AddComponent<UIRoot>());
            SceneManager.SetSceneContent(AppView.LoadingSceneName, () => new GameObject("UI Root").AddComponent<UIRoot>());

            SceneManager.LoadScene(AppView.LoadingSceneName);
            EngineLoop.Step();

            var appObject = new GameObject(AppView.ObjectName);
            appObject.SetActive(false);

            var appView = appObject.AddComponent<AppView>();
            appView.AppConfig = new AppConfig();
            SetSerializedField(appView, "_bundles", Child<BundleManager>(appObject));
            SetSerializedField(appView, "_webTextures", Child<WebTextureManager>(appObject));

            appObject.SetActive(true);
            return appView;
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
