using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    /// <summary> Вью-модель оборонительных зданий </summary>
    public class DefenceBuildingControlsContext : SimpleContext
    {
        #region Properties

        /// <summary> Признак того, что данное здание подлежит ремонту 
        /// (т.е. показать вместо кнопки улучшение кнопку ремонта и подсветить красным) </summary>
        public readonly BoolProperty IsBroken = new BoolProperty();

        /// <summary> Признак необходимости отображать конпку "улучшить" </summary>
        public readonly BoolProperty ImproveButtonVisibility = new BoolProperty();

        /// <summary> Ссылка на объект, к котороым относятся установленные данные </summary>
        private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();

        #endregion

        /// <summary> Конструктор </summary>
        public DefenceBuildingControlsContext()
        {
        }

        /// <summary> Устанавливает данные </summary>
        /// <param name="user"> Модель пользователя </param>
        /// <param name="so"> Модель здания </param>
        public void Set( UserReadContext user, SceneObject so )
        {
            _soFinder.SetObject( so );
            IsBroken.Set( so.BuildingInfo.Broken );
            // Type 510 never shows the improve button; broken buildings show repair in its place.
            ImproveButtonVisibility.Set( so.TypeId != BuildingTypeId.BuildingIdRobot21 && !so.BuildingInfo.Broken );
        }

        /// <summary> Выполняет ремонт здания </summary>
        public void OnRepair()
        {
            // The building is looked up again at click time, so the command gets the current scene
            // object.
            new RepairBuildingCmd(_soFinder.GetCorrespondingObject()).Execute();
        }

        /// <summary> Осуществляет улучшение </summary>
        public void OnImprove()
        {
        }
    }
}
