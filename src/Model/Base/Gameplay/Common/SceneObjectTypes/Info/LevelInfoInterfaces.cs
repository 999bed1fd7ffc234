using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    /// <summary>
    /// Описывает тип, хранящий сведения об уровнях в словаре
    /// </summary>
    public interface IDictionaryLevelInfo<T> where T : class
    {
        /// <summary>
        /// The short key "lc" is the JSON name of the level data; the array form in
        /// ILeveledTypeInfo uses the same key.
        /// </summary>
        [JsonAttribute("lc")]
        Dictionary<int, T> LevelDictionary { get; }
    }

    /// <summary>
    /// Описывает тип, имеющий сведения о степенях
    /// </summary>
    public interface IGradableTypeInfo<T> where T : class
    {
        /// <summary>
        /// The short key "gi" is the JSON name of the grade data; renaming it breaks existing
        /// serialized data.
        /// </summary>
        [JsonAttribute("gi")]
        T[] GradeInfos { get; }
    }

    /// <summary>
    /// Описывает тип, имеющий сведения об уровнях
    /// </summary>
    public interface ILeveledTypeInfo<out T> where T : class
    {
        /// <summary>
        /// The out variance lets a level array of a derived type be read through an interface of
        /// its base type.
        /// </summary>
        [JsonAttribute("lc")]
        T[] LevelInfos { get; }
    }
}
