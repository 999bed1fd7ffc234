/*
 * Lists the languages a user's setting can hold; None is 0, the enum's default value.
 */
namespace Assets.Model.Base.Common.Settings
{
    /// <summary>
    /// Описывает сохраняемый язык пользователя
    /// </summary>
    public enum Language
    {
        None,
        English,
        Russian,
        German,
        French,
        Spanish,
        Italian,
        Portuguese,
        Chinese,
        Korean,
        Japanise
    }
}
