/*
 * Holds server-sent gameplay switches and limits, read from JSON with one-letter keys.
 * CooperativeAttack sits inside it under "c".
 */
using System;
using Assets.Model.Base.Gameplay.Login;
using Json;
using UnityEngine;

namespace Assets.Model.Base.Common.Settings
{
    public class UnitSettings
    {
        [Json.Json("e")] public bool BunkerEnabled;

        [Json.Json("i")] public bool MinesEnabled;

        [Json.Json("b")] public bool BunkerLimitsRobbery;

        [Json.Json("d")] public bool DailyIncomingLimitEnabled;

        [Json.Json("m")] public long DailyIncomingMoneyLimit;

        [Json.Json("u")] public long DailyIncomingUraniumLimit;

        [Json.Json("t")] public long DailyIncomingTitaniteLimit;

        [Json.Json("p")] public int DailyIncomingDrawingsLimit;

        [Json.Json("a")] public int MaximumAttackConsumption;

        [Json.Json("g")] public int MaximumCooperativeAttackConsumption;

        [Json.Json("c")] public CooperativeAttack CooperativeAttack;

        [Json.Json("n")] public bool NoviceProtectionEnabled;

        [Json.Json("l")] public bool EnableLevelLimitationsForMines;

        [Json.Json("w")] public long[] MaximumTowerLevelsAttackConsumption;

        [Json.Json("s")] public long MaximumMissileStrikeCapacity;

        [Json.Json("q")] public bool GemsEnabled;

        [Json.Json("f")] public int InitialGemCount;

        [Json.Json("h")] public bool LowLevelGemsExtractEnabled;

        [Json.Json("z")] public int LowGemsExtractLevel;

        public static UnitSettings Create(SignInResultDto dto)
        {
            // Takes the first non-null sign-in parameter that contains "us" anywhere, not only as
            // a prefix.
            var us = dto.SignInParameters.Find(p => p != null && p.Contains("us"));

            if (us == null)
            {
                // With no such parameter, every flag is false and every limit is zero.
                return new UnitSettings();
            }

            // Everything after the first colon is parsed, so "us:{...}" gives "{...}". Without a
            // colon, IndexOf returns -1 and the whole string is parsed.
            var idx = us.IndexOf(':');
            var unitSettings = us.Substring(idx + 1);
            return Json.JsonMain.FromJsonStr<UnitSettings>(unitSettings);
        }
    }

    public class CooperativeAttack
    {
        [Json.Json("e")] public bool Enabled;

        [Json.Json("s")] public int MaximumSupportUsersNumber;
        [Json.Json("d")] public bool DisableSectorAttacks;
    }
}
