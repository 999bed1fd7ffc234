using UnityEngine;

namespace Assets.Views.Controls.Layouts.Virtual.LayoutEngines
{
    /// <summary>
    /// Интерфейс для получения информации и управления GameObject
    /// </summary>
    public interface IControlProvider<T>
    {
        /// <summary>
        /// Создает GameObject c индесом index, за первый тайл берется тайл слева, правее и ниже или выше первого
        /// тайла добавляются новые, координаты вычисляются в ControlsManager
        /// </summary>
        /// <param name="index"></param>
        /// <returns>GameObject</returns>
        T AddControl(int index);
        /// <summary>
        /// Dispose передаваемого инструмента и управляемого ресурса
        /// </summary>
        /// <param name="control"></param>
        void RemoveControl(T control);
        /// <summary>
        /// Получение необходимости растяжения панели
        /// </summary>
        /// <returns>bool</returns>
        bool FitContainerToPanel { get; }
        /// <summary>
        /// Проверка видимости GameObject в установленном окне просмотра
        /// </summary>
        /// <param name="control"></param>
        /// <returns>bool</returns>
        bool IsControlVisible(T control);
        /// <summary>
        /// Получение размера тайла передаваемого GameObject
        /// </summary>
        /// <param name="control"></param>
        /// <returns>Vector2</returns>
        Vector2 GetControlSize(T control);
        /// <summary>
        /// Получение расстояния между передаваемыми GameObject
        /// </summary>
        /// <returns>Vector2</returns>
        Vector2 GetGap();
        /// <summary>
        /// Получение расстояния от начала координат окна просмотра до тайлов
        /// </summary>
        /// <returns>Vector2</returns>
        Vector2 GetStartOffset();
        /// <summary>
        /// Получение расстояния от тайлов до конца окна просмотра
        /// </summary>
        /// <returns>Vector2</returns>
        Vector2 GetEndOffset();
        /// <summary>
        /// Получение координат тайла передаваемого GameObject
        /// </summary>
        /// <param name="control"></param>
        Vector3 GetControlPosition(T control);
        /// <summary>
        /// Получение расстояния в котором тайл переаваемого GameObject приподнят над окном просмотра
        /// </summary>
        /// <param name="control"></param>
        /// <returns>Vector2</returns>
        Vector2 GetControlPivotOffset(T control);
        /// <summary>
        /// Установка координат передаваемому GameObject
        /// </summary>
        /// <param name="control"></param>
        /// <param name="position"></param>
        void SetControlPosition(T control, Vector3 position);
       
        /// <summary>
        /// Установка смещения передаваемого GameObject
        /// </summary>
        /// <param name="control"></param>
        /// <param name="offset"></param>
        void SetControlPositionOffset(T control, Vector3 offset);
        /// <summary>
        /// Получение количества элементов выходящих за панель при изменениии видимых областей
        /// </summary>
        /// <returns>Int</returns>
        int GetAmountOfExtraItems( );
    }
}
