/*
 * Describes an alliance in a compact, JSON-serialisable form with short keys, and Update refreshes
 * it from a full Alliance entity. Update copies ids, counts, limits, times, logo, language and
 * king and wonder state from the alliance's GameData. It replaces academy data only when none is
 * stored yet or when the enabled flag differs. It writes achievement levels into a fixed 18-slot
 * array. Name, ShortName and IsAdminClan are never set by Update.
 */
using System;
using System.Linq;
using Json;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Common.Settings;

namespace Assets.Model.Base.Gameplay.Alliances.Notes {
  /// <summary> 
  /// <para> Alliance Note </para>
  /// </summary>
  public class AllianceNote : INote {
    #region INote Members

    [JsonAttribute("i")]
    public long Id { get; set; }

    [JsonAttribute("g")]
    public int SegmentId;

    [JsonAttribute("v")]
    public long Revision;

    [JsonAttribute("o")]
    public long OwnerUserId; // Leader

    [JsonAttribute("a")]
    public string Name;

    [JsonAttribute("f")]
    public string Logo;

    [JsonAttribute("m")]
    public long MembersCount; // # of members

    [JsonAttribute("l")]
    public long MembersLimit; // members limit

    [JsonAttribute("y")]
    public AllianceAcademyData AcademyData;

    [JsonAttribute("n")]
    public Language Language;

    [JsonAttribute("z")]
    public int MobilizersAddedCount;

    [JsonAttribute("x")]
    public int MembersAddedByMobilizersCnt;

    [JsonAttribute("r")]
    public int? RequiredMemberLevel;

    [JsonAttribute("c")]
    public int[] CompletedAchievementLevels; // Levels of completed achievements. Array index equals to AllianceAchievementTypeId.
    
    [JsonAttribute("e")]
    public long TowersCount;

    [JsonAttribute("w")]
    public int ChallengesCount;

    [System.Obsolete]
    [JsonAttribute("u")]
    public Language AllianceLanguage;

    [JsonAttribute("b")]
    public DateTime? CreationTime;

    [JsonAttribute("h")]
    public DateTime? DeletionTime;

    [JsonAttribute("s")]
    public string ShortName;

    [JsonAttribute(".pl")]
    public bool? IsAdminClan;

    [JsonAttribute(".c")]
    public bool IsCustomLogo;

    [JsonAttribute(".wb")]
    public int? AppliedWonderBonus;

    [JsonAttribute(".k")]
    public bool IsKing;

    public bool IsBraredex {
      get {
        const bool templIsBraredex = true;
        const string braredexAllianceName = "Braredex";
        // IsAdminClan is nullable, so null and false both fail the comparison; only an explicit
        // true or a Name exactly equal to "Braredex" counts.
        bool res = IsAdminClan == templIsBraredex || Name == braredexAllianceName;
        return res;
      }
    }


    /// <summary> Updates fields from specific game entity </summary>
    public void Update(Alliance alliance) {
      Id = alliance.Id;
      SegmentId = alliance.SegmentId;

      // GameData, its MembershipData and its AppearanceData are dereferenced without checks, so
      // they must be non-null.
      var gameData = alliance.GameData;
      Revision = gameData.Revision;
      var ownerMember = gameData.MembershipData.GetLeader();
      // An alliance without a leader records owner 0.
      OwnerUserId = ownerMember == null ? 0 : ownerMember.UserId;
      Logo = gameData.AppearanceData.Logo;
      MembersCount = gameData.MembershipData.Members.Count;
      MembersLimit = gameData.MembershipData.MembersLimit;
      RequiredMemberLevel = gameData.MembershipData.RequiredMemberLevel;
      MobilizersAddedCount = gameData.MembershipData.GetMoblizersCount();
      MembersAddedByMobilizersCnt = gameData.MembershipData.MembersAddedByMobilizersCnt;
      TowersCount = gameData.GetTowersCount();

      CreationTime = gameData.CreationTime;
      DeletionTime = gameData.DeletionTime;

      Language = gameData.MembershipData.Language;

      IsCustomLogo = gameData.AppearanceData.IsCustomLogo;

      AppliedWonderBonus = gameData.AppliedWonderBonus;
      IsKing = gameData.IsKing;

      if(gameData.AcademyData != null) {
        // A null source keeps whatever academy data is already stored.
        if(AcademyData == null || gameData.AcademyData.AcademyEnabled != AcademyData.AcademyEnabled) {
          AcademyData = gameData.AcademyData;
        }
      }

      // ** Achievement Data **
      if(gameData.AchievementData != null && gameData.AchievementData.Achievements != null) {
        // Existing levels are kept when the array already has 18 slots; a null or wrong-sized
        // array is replaced with zeros.
        if(CompletedAchievementLevels == null || CompletedAchievementLevels.Length != 18) {
          CompletedAchievementLevels = new int[18];
        }

        foreach(var achievement in gameData.AchievementData.Achievements) {
          // Slots are TypeId minus 1, so TypeId 3 writes slot 2; a TypeId outside 1 to 18 would
          // throw. Achievements missing from the list leave their slot unchanged.
          if(CompletedAchievementLevels[(int)achievement.TypeId - 1] != achievement.Level) {
            CompletedAchievementLevels[(int)achievement.TypeId - 1] = achievement.Level;
          }
        }
      }
    }
    #endregion
  }
}
