using System;
using System.Linq;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Cameras;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Controls.SideMissions
{
    /// <summary>
    /// Утилитный класс для компонентов карты в SS2
    /// </summary>
    public class StoryMapHelper
    {
        public GameObject MapBackground;
        
        /// <summary>
        /// Отображенные на карточке элементы Map
        /// </summary>    
        public List<GameObject> LoadedmapItems = new List<GameObject>();

        /// <summary>
        /// Массив индексов используемых префабов
        /// </summary>
        public static readonly List<int> PrefabIndexesUsage = new List<int> { 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 3, 4, 4, 5 };

        /// <summary>
        /// Начальные индексы элементов с уровнями, используется для подсчета отображаемых номеров иконок уровней на иконках
        /// </summary>
        public static readonly List<int> LevelUpLabelRangeValue = new List<int>
        {
            0, 9, 17, 25, 33,
            41, 49, 57, 65, 73,
            81, 91, 101, 111, 121
        };

        /// <summary>
        /// Start offsets of story marker numbers per map section, indexed by section index; a
        /// section beyond the list gets no offset and its story markers are hidden.
        /// </summary>
        public static readonly List<int> StoryLabelRangeValues = new List<int>
        {
            0, 2, 4, 6, 8,
            10, 12, 14, 16, 18,
            20, 22, 24
        };

        /// <summary>
        /// позиция нижнего края контейнера с элементами
        /// </summary>
        /// <param name="objectsList"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public static Vector2 GetObjectPosition(IEnumerable<UIWidget> objectsList, UIWidget container)
        {
            // The first piece sits at the top (0,0); each later piece is placed at the current
            // container height downward, so it starts where the container's bottom edge is.
            // Example: container 1200 high gives (0, -1200).
            return objectsList != null && objectsList.Any() 
                ? new Vector2(0f, -container.localSize.y) 
                : new Vector2(0f, 0f);
        }

        /// <summary>
        /// Проверка что элементы в кадре
        /// </summary>
        /// <param name="widget"></param>
        /// <param name="camera"></param>
        /// <returns></returns>
        public static bool CheckWiggetFitsCamera(UIWidget widget, UIDraggableCamera camera)
        {
            // A missing widget counts as fitting, so no new pieces are added for it.
            if (widget == null) return true;

            var wigetHeight = widget.localSize.y;

            var cameraYPosition = camera.transform.localPosition.y;
            // Fits while the camera has moved less than half the widget height from the origin.
            // Example: height 2000 fits until |y| reaches 1000.
            return Math.Abs(cameraYPosition) < wigetHeight / 2;
        }

        /// <summary>
        /// перезапись якорей для виджета
        /// </summary>
        /// <param name="widget"></param>
        /// <param name="parent"></param>
        public static void SetBackgroundAnchors(UIWidget widget, Transform parent)
        {
            widget.leftAnchor.target = parent;
            widget.rightAnchor.target = parent;
            widget.rightAnchor.absolute = 0;
            widget.leftAnchor.absolute = 0;
            // Anchors are reset and updated right away so the stretched width applies before the
            // height is measured.
            widget.ResetAnchors();
            widget.UpdateAnchors();
        }

        /// <summary>
        /// Передача информации и заполнение DC уровней
        /// </summary>
        /// <param name="levelUpItems"></param>
        /// <param name="indexOffset"></param>
        /// <param name="storyMapView"></param>
        /// <param name="camera"></param>
        public static void SetLevelUpItemsInfo(StoryMapView storyMapView, IList<StoryMapLevelUpItemDataContext> levelUpItems,
            int indexOffset, DragCamera camera)
        {
            // AotAny is used in place of LINQ Any, and an empty list returns early.
            if (levelUpItems == null || !levelUpItems.AotAny()) return;

            for (var i = 0; i < levelUpItems.Count; i++)
            {
                var item = levelUpItems[i];
                // A null entry stops the loop, so items after it are never set up.
                if (item == null) return;
                // Displayed level number is the position in the section plus the section's start
                // offset. Example: section 2 (offset 17), item 3 gets 20.
                item.SetView(storyMapView, i + indexOffset);
                if (item.Handler == null) continue;
                item.Handler.DragCamera = camera;
            }
        }

        /// <summary>
        /// Передача информации и заполнение DC маленьких историй
        /// </summary>
        /// <param name="storyItems"></param>
        /// <param name="storyMapView"></param>
        /// <param name="camera"></param>
        /// <param name="partIndex"> номер записи в списке </param>
        public static void SetStoryItemsInfo(StoryMapView storyMapView, IList<StoryMapStoryItemDataContext> storyItems,
            int partIndex, DragCamera camera)
        {
            if (storyItems == null || !storyItems.AotAny()) return;

            // Sections past the end of StoryLabelRangeValues get null, which hides every story
            // marker in them.
            var indexOffset = StoryLabelRangeValues.Count > partIndex ? (int?) StoryLabelRangeValues[partIndex] : null;

            for (var i = 0; i < storyItems.Count; i++)
            {
                var item = storyItems[i];
                if (item == null) return;

                if (!indexOffset.HasValue)
                {
                    item.gameObject.SetActive(false);
                    continue;
                }

                item.SetView(storyMapView, i + indexOffset.Value);
                if (item.Handler == null) continue;
                item.Handler.DragCamera = camera;
            }
        }
    }
}
