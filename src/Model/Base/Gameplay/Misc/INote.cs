namespace Assets.Model.Base.Gameplay.Misc
{
    /// <summary>
    /// Описывает сущность, которая имеет свойство ID
    /// </summary>
    public interface INote
    {
        /// <summary>
        /// Id is a 64-bit integer.
        /// </summary>
        long Id { get; }
    }
}
