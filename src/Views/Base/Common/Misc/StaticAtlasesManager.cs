/*
 * Maps sprite names to the atlas resources that hold them, using a tab-separated manifest parsed
 * once when the lazily built singleton is first accessed. GetAtlasBySpriteName loads the atlas for
 * a name; GetSpriteData and SetUiSprite build on it to fetch a sprite entry or to assign atlas and
 * sprite to a UISprite. If the manifest is missing, every lookup returns null or false.
 */
using System.Collections.Generic;
using Assets.Plugins.Runtime.Library.Extensions;
using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
    /// <summary>
    /// Менеджер статических атласов.
    /// </summary>
    public class StaticAtlasesManager
    {
        private static StaticAtlasesManager _instance;
        /// <summary>
        /// Maps sprite name to atlas resource path; stays null when the manifest failed to load.
        /// </summary>
        private Dictionary<string, string> _spriteAtlasNameAccordance;

        private StaticAtlasesManager()
        {
            ParseManifest();
        }

        public static StaticAtlasesManager Instance
        {
            // Built on first access, which also parses the manifest.
            get { return _instance ?? (_instance = new StaticAtlasesManager()); }
        }

        /// <summary>
        /// Витаскивает атлас из манифеста
        /// </summary>
        private void ParseManifest()
        {
            string manifestText;

            TextAsset staticAtlassesManifestTextAsset = Resources.Load("Config/static_atlases_manifest") as TextAsset;
            
            if (staticAtlassesManifestTextAsset == null)
            {
                Debug.LogWarning(
                    string.Format("StaticAtlasesManager. Unable to load '{0}' file from resources",
                        "Config/static_atlases_manifest"));

                // Leaves the map null, which GetAtlasBySpriteName treats as no atlas for any
                // sprite.
                return;
            }

            manifestText = staticAtlassesManifestTextAsset.text;
            
            _spriteAtlasNameAccordance = new Dictionary<string, string>();

            // Each line is one atlas: its first tab-separated field is the atlas resource path and
            // the rest are sprite names, so Atlases/Main, button and icon on one line map button
            // and icon to Atlases/Main.
            string[] atlasDividers = manifestText.Split('\n');

            foreach (var atlasDivider in atlasDividers)
            {
                string[] atlasRow = atlasDivider.Split('\t');
                var atlasName = atlasRow[0];
                
                for (int i = 1; i < atlasRow.Length; i++)
                {
                    // A sprite listed under several atlases keeps the first atlas, and later
                    // duplicates are ignored.
                    if (!_spriteAtlasNameAccordance.ContainsKey(atlasRow[i]))
                    {
                        _spriteAtlasNameAccordance.Add(atlasRow[i], atlasName);
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает атлас спрайта.
        /// </summary>
        /// <param name="spriteName">Имя спрайта.</param>
        /// <returns>Найденный атлас. В случае провала поиска возвращает пустой объект.</returns>
        public UIAtlas GetAtlasBySpriteName(string spriteName)
        {
            if (spriteName.IsNullOrEmpty() || _spriteAtlasNameAccordance == null)
            {
                return null;
            }

            string atlasAssetPath;

            if (!_spriteAtlasNameAccordance.TryGetValue(spriteName, out atlasAssetPath))
            {
                Debug.LogWarning(string.Format("StaticAtlasesManager. Atlas for sprite \"{0}\" is not found.", spriteName));
                return null;
            }

            // Each call goes to Resources.Load with the stored path.
            return Resources.Load<UIAtlas>(atlasAssetPath);
        }

        /// <summary>
        /// Возвращает сведения об отрисовке спрайта.
        /// </summary>
        /// <param name="spriteName">Имя спрайта.</param>
        /// <returns>Сведения об отрисовке спрайта. В случае провала поиска возвращает пустой объект.</returns>
        public UISpriteData GetSpriteData(string spriteName)
        {
            UIAtlas atlasToFindSprite = GetAtlasBySpriteName(spriteName);

            if (atlasToFindSprite == null)
            {
                return null;
            }

            // Returns the first entry in the atlas's sprite list whose name matches.
            return atlasToFindSprite.spriteList.Find(sd => sd.name == spriteName);
        }



        /// <summary>
        /// Задает спрайт, как внутреннее изоблажение для компонента.
        /// </summary>
        /// <param name="component">Компонент, которому надо задать спрайт.</param>
        /// <param name="spriteNameToSet">Имя спрайта.</param>
        /// <returns><c>true</c> - если спрайт установлен успешно. <c>false</c> - если произошла ошибка.</returns>
        public bool SetUiSprite(UISprite component, string spriteNameToSet)
        {
            if (component == null)
            {
                Debug.LogError("StaticAtlasesManager. Can't set sprite to null UISprite component.");
                return false;
            }

            UIAtlas atlasToSet = GetAtlasBySpriteName(spriteNameToSet);

            // The component is left unchanged when no atlas is found.
            if (atlasToSet == null)
            {
                return false;
            }

            component.atlas = atlasToSet;
            component.spriteName = spriteNameToSet;

            return true;
        }
    }
}
