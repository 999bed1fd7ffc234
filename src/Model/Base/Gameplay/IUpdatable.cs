namespace Assets.Model.Base.Gameplay
{
    /// <summary>
    /// Описывает обновляемый объект
    /// </summary>
    public interface IUpdatable<T>
    {
        /// <summary>
        /// Copies state from another instance of the same type into this one, inside the given user
        /// edit context.
        /// </summary>
        void Update(UserEditContext user, T other);

        /// <summary>
        /// Вычисляет хеш объекта, 
        /// он используется для сравнения этих объектов
        /// </summary>
        int CalcHash();
    }
}
