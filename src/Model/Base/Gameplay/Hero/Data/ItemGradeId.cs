namespace Assets.Model.Base.Gameplay.Hero.Data
{
    /// <summary>
    /// Перечисление используемых степеней редкости для предметов геро.
    /// </summary>
    public enum ItemGradeId
    {
        /// <summary>
        /// Unknown is -1, so real grades run from 0 upward in order of rarity.
        /// </summary>
        Unknown     = -1,
        Poor        = 0,//Ужасный            (серый)
        Common      = 1,//Обычный            (зеленый)
        Uncommon    = 2,//Необычный          (голубой)
        Rare        = 3,//Редкий             (синий)
        Epic        = 4,//Усиленный          (фиолетовый) 
        Legendary   = 5//Уникальный          (оранжевый)
    }
}
