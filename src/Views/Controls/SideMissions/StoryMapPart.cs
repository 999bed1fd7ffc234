using System.Collections.Generic;
using Assets.Model.Base.Common.Logging;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Cameras;
using UnityEngine;

namespace Assets.Views.Controls.SideMissions
{
    /// <summary>
    /// Класс обобщающий работу с карточкой отображения карты из объектов для отображения уровней и историй
    /// </summary>
    public class StoryMapPart : MonoBehaviour
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// префабы если есть уровни для ап
        /// </summary>
        public List<StoryMapLevelUpItemDataContext> LevelUpItems;

        /// <summary>
        /// префабы для историй
        /// </summary>
        public List<StoryMapStoryItemDataContext> StoryUpItems;

        /// <summary>
        /// Набор смещений для расчета номера уровня при дублировании префабов на карточек и на каждом уровне
        /// входящие в набор префабы могут начинаться или не начинаться с указанного индекса
        /// </summary>
        public int IndexOffset { get; private set; }

        /// <summary>
        /// Номер префаба
        /// </summary>
        private int _partIndex;

        private StoryMapView _view;

        private DragCamera _dragCamera;

        /// <param name="view"></param>
        /// <param name="partIndex"></param>
        /// <param name="dragCamera"></param>
        public void Set(StoryMapView view, int partIndex, DragCamera dragCamera)
        {
            _view = view;
            _partIndex = partIndex;
            // Sections past the range list start level numbers at 0.
            IndexOffset = StoryMapHelper.LevelUpLabelRangeValue.Count > partIndex
                ? StoryMapHelper.LevelUpLabelRangeValue[partIndex]
                : 0;

            _dragCamera = dragCamera;
        }

        protected void Start()
        {
            if (_view == null)
            {
                    Log.Debug("StoryMapView is not set Index:");
                    return;
            }

            // Set must run before Start; otherwise _view is null and nothing is filled.
            StoryMapHelper.SetLevelUpItemsInfo(_view, LevelUpItems, IndexOffset, _dragCamera);
            StoryMapHelper.SetStoryItemsInfo(_view, StoryUpItems, _partIndex, _dragCamera);
        }

        /// <summary>
        /// Возвращает префаб для перемещения камер
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public GameObject GetLevelUpItem(int index)
        {
            for (var i = 0; i < LevelUpItems.Count; i++)
            {
                // Finds the item whose global level number matches index; returns null when this
                // section doesn't hold that number.
                var curIndex = i + IndexOffset;
                if (curIndex != index) continue;
                var item = LevelUpItems[i];
                if (item != null) return item.gameObject;
            }
            return null;
        }
    }
}
