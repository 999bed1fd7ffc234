namespace Assets.Model.Base.Gameplay.Items.Data
{
    /// <summary>
    /// Values rise with rarity, so grades can be compared numerically; None (0) is the default.
    /// </summary>
    public enum ItemGrade
    {
        None = 0, // базовая реализация без редкости
        Poor = 1, // Очень плохое состояние
        Common = 2, // Обыденное состояние
        Uncommon = 3, // необычное состояние
        Rare = 4, // редкое состояние
        Epic = 5, // Эпическое состояние
        Legendary = 6 // легендарное состояние
    }
}
