using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    /// <summary> Вью-модель списка требуемых объектов </summary>
    public class RequiredObjectsContext : SimpleContext
    {
        #region Properties

        /// <summary> Список требуемых объектов </summary>
        public readonly Collection<RelatedObjItemContext> RequiredObjectsList = new Collection<RelatedObjItemContext>();

        /// <summary> Надпись требуемых объектов </summary>
        public readonly StringProperty RequiredObjectsTitle = new StringProperty();

        #endregion

        /// <summary> Конструктор </summary>
        public RequiredObjectsContext()
        {
        }

        /// <summary> Устанавливает данные </summary>
        /// <param name="so"> Объект здания </param>
        public void Set( SceneObject so )
        {
            RequiredObjectsList.Set( GetRequiredObjList( so.Buyable.MissingObjects, so.TypeId) );

            var titleKey = GetRequiredObjectsTitle( so );
            RequiredObjectsTitle.Set( Localizer.Instance.Localize( titleKey ) );
        }

        #region Implementation

        /// <summary> Получить список необходимых объекторв по списку типов </summary>
        /// <param name="requiredObjects"> Список типов объектов </param>
        /// <param name="sot"></param>
        /// <returns> Список типизированных расширением объектов </returns>
        private static IEnumerable<RelatedObjItemContext> GetRequiredObjList(ICollection<RequiredObject> requiredObjects, long sot)
        {
            return requiredObjects.Select((item, i) =>
            {
                var itemContext = new RelatedObjItemContext();
                // Only for type 110: every item except the last hides its asterisk, so only the
                // final entry shows one.
                var hideAsterisk = (i != requiredObjects.Count - 1) && (sot == BuildingTypeId.BuildingIdCommandCenter);
                itemContext.Set(item, hideAsterisk);
                return itemContext;
            }).ToList();
        }

        /// <summary> Выдает лок. ключ для тайтла </summary>
        private static string GetRequiredObjectsTitle( SceneObject sceneObject )
        {
            // Built buildings list requirements for the upgrade; unbuilt ones list requirements
            // for construction.
            return sceneObject.IsBuilt
                       ? "forms-buildingInfo-requiredForUpgrade"
                       : "forms-buildingInfo-required";
        }

        #endregion
    }
}
