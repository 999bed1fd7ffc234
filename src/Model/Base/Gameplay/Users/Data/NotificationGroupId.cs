/*
 * Flags enum of notification groups in which every member is a distinct power of two, so groups
 * combine with |, e.g. Mail | Alliance is 2 + 128 = 130; None is 0.
 */
using System;

namespace Assets.Model.Base.Gameplay.Users.Data {

    [Flags]
    public enum NotificationGroupId {
        None = 0,
        BattleActions = 1,
        Mail = 2,
        Reinforcement = 4,
        Building = 8,
        Rewards = 16,
        ItemsUse = 32,
        DailyQuests = 64,
        Alliance = 128,
        UpcomingQuests = 256,
        ServerError = 512,
        Sys_Debug = 1024,
        Payments = 2048
    }
}
