using System;

namespace Assets.Model.Base.Gameplay.Messages.Data
{
    /// <summary>
    /// Список типов сообщений от Советников
    /// Во избежании конфликтов с сервером (который, на время написания этого кода, хранит всё в 10-ом формате), лучше их делать все же в виде отдельных флагов.
    /// </summary>
    [Flags]
    public enum AdviserTypeId
    {
        /// <summary>
        /// Each adviser is its own bit, so sets of advisers combine with bitwise OR.
        /// </summary>
        None = 0,
        Military = 0x1,
        Trade = 0x2,
        Diplomatic = 0x4,
        Scientific = 0x8,
        Administrative = 0x10
    }
}
