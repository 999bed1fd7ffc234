/*
 * Analytics event categories numbered 0 through 17, with None as 0 so an unset value reads as no
 * category.
 */
using JetBrains.Annotations;

namespace Assets.Model.Base.Common.Analytics
{
    /// <summary>
    /// UsedImplicitly keeps JetBrains inspections from flagging the enum as unused.
    /// </summary>
    [UsedImplicitly]
    public enum EventCategory
    {
        None = 0,
        Shop = 1,
        Alliance = 2,
        Gems = 3,
        Social = 4,
        Locations = 5,
        Units = 6,
        Settings = 7,
        Bank = 8,
        Quests = 9,
        Profile = 10,
        Hospital = 11,
        Skills = 12,
        Buildings = 13,
        Rate = 14,
        Artifacts = 15,
        Craft = 16,
        Hero = 17
    }
}
