/*
 * Provides helpers for map objects: localized coordinate text, tower stats that grow linearly with
 * level, a check for open raid locations, and the time until the next UTC day. It also looks up
 * owners by decoding signed target ids through AppModel.LocationNotes, where a non-negative
 * user-base id is the user id itself and a negative one names a location by its absolute value.
 */
using System;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Controls.MainScene.Map;

namespace Assets.Model.Base.Common.Misc
{
    public static class LocationsHelper
    {
        public const int KmPerLevel = 100;
        public const int DefBonusPerLevel = 5;
        public const int TowerUpgradesCountPerLevel = 100;

        public static readonly string[] MineKinds = new[]
        {
            "mine_uranium",
            "mine_titanite",
            "mine_money",
            "mine_goldMoney",
            "mine_goldMoney",
            "mine_goldMoney"
        };

        public static string GetMapPosString(MapPos mapPos)
        {
            return GetMapPosString(mapPos.X, mapPos.Y);
        }

        public static string GetMapPosString(MapPosStruct mapPos)
        {
            return GetMapPosString(mapPos.X, mapPos.Y);
        }

        public static string GetMapPosString(int x, int y)
        {
            // For x=5 and y=7 this gives the localized X label, 5, a semicolon, then the localized
            // Y label and 7.
            return string.Format("{0} {1}; {2} {3}", Localizer.Instance.Localize("forms-common-mapPosX"), x,
                Localizer.Instance.Localize("forms-common-mapPosY"), y);
        }

        /// <summary>
        /// Level 3 gives 300.
        /// </summary>
        public static int GetTowerInfluenceRadius(int level)
        {
            return level * KmPerLevel;
        }

        /// <summary>
        /// Level 3 gives a bonus of 15.
        /// </summary>
        public static int GetTowerDefenceBonus(int level)
        {
            return level * DefBonusPerLevel;
        }

        public static bool CheckRaidLocationExistance(UserReadContext user)
        {
            // The null-conditional gives null when the user has no raid location list, and that
            // case returns false.
            var locations = user.Raids.Locations?.Where(loc => !loc.Closed && loc.Type != null);
            return locations != null && AotFixes.AotAny(locations);
        }

        public static TimeSpan GetTimeLeftToNextday(UserReadContext user)
        {
            var nextDay = AppModel.ServerTime.UtcNow.Date.AddDays(1);
            // Subtracts the user's normalization time from the midnight after the server's UTC
            // date. A normalization time of 22:30 that day gives 1:30, and a time past that
            // midnight gives a negative span.
            return nextDay - user.Normalization.Time;
        }

        public static long? GetUserOwnerId(MapObjectTypeId mapObjectType, long targetId)
        {
            switch (mapObjectType)
            {
                case MapObjectTypeId.UserBase:
                    if (targetId >= 0)
                        return targetId;

                    // A target id of -15 looks up note 15; a mine without an occupant gives -1,
                    // and any other note falls through to null.
                    var locationNote = AppModel.LocationNotes[Math.Abs(targetId)];
                    if(locationNote != null && locationNote.IsMine)
                        return locationNote.OccupantUserId ?? -1;               
                    break;
            }
            return null;
        }

        public static long? GetAllianceOwnerId(MapObjectTypeId mapObjectType, long targetId)
        {
            switch (mapObjectType)
            {
                case MapObjectTypeId.Emitter:
                case MapObjectTypeId.Wonder:
                    var locationNote = AppModel.LocationNotes[Math.Abs(targetId)];
                    // Both emitter and wonder ids are taken as absolute values; an unoccupied
                    // tower or wonder gives -1, and anything else gives null.
                    if (locationNote != null && (locationNote.IsTower || locationNote.IsWonder))
                        return locationNote.OccupantAllianceId ?? -1;
                    break;
            }

            return null;
        }
    }
}
