using Assets.Model.Base.Gameplay.Alliances.Data;

namespace Assets.Model.Base.Gameplay.Alliances
{
    /// <summary>
    /// Описывает интерфейс обертки над альянсом, со всем его содержимым.
    /// </summary>
    public interface IAllianceWrapper
    {
        /// <summary>
        /// Инициализация обертки альянса.
        /// </summary>
        /// <param name="userAlliance">
        /// Класс, который описывает связь между конкретным
        /// юзером и альянсом.
        /// </param>
        /// <param name="alliance">
        /// Класс, который описывает основные параметры альянса.
        /// </param>
        void InitImpl(UserAllianceData userAlliance, Alliance alliance);      
    }
}
