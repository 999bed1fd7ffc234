/*
 * Holds one user's whole game state as named sections, each mapped to a short JSON key. Update
 * merges a full snapshot into this instance: it copies the revision and normalization time, swaps
 * the map position only when it differs, and merges every section through UpdatableUtils.Update
 * with the shared edit context. After that it refreshes the worker and buying wrappers and logs a
 * warning if the whole merge took more than 100 ms. CalcHash folds the scalars and every section
 * into one int. GetNormalizableList builds the ordered list of objects to normalize once and then
 * caches it.
 */
namespace Assets.Model.Base.Gameplay.Users.Data
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Reflection;

  using Assets.Model.Base.Common.Logging;
  using Assets.Model.Base.Gameplay.Alliances.Data;
  using Assets.Model.Base.Gameplay.Artifacts;
  using Assets.Model.Base.Gameplay.Artifacts.Data;
  using Assets.Model.Base.Gameplay.Clan.Data;
  using Assets.Model.Base.Gameplay.EntityEffects;
  using Assets.Model.Base.Gameplay.Hero.Data;
  using Assets.Model.Base.Gameplay.Invitation;
  using Assets.Model.Base.Gameplay.Items;
  using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
  using Assets.Model.Base.Gameplay.Map;
  using Assets.Model.Base.Gameplay.Messages;
  using Assets.Model.Base.Gameplay.Messages.Data;
  using Assets.Model.Base.Gameplay.Misc;
  using Assets.Model.Base.Gameplay.Misc.Treasures;
  using Assets.Model.Base.Gameplay.Normalization;
  using Assets.Model.Base.Gameplay.Occupation;
  using Assets.Model.Base.Gameplay.Quests.Data;
  using Assets.Model.Base.Gameplay.Raids.Data;
  using Assets.Model.Base.Gameplay.ResourcesConversion;
  using Assets.Model.Base.Gameplay.ResourcesConversion.Data;
  using Assets.Model.Base.Gameplay.SectorScene;
  using Assets.Model.Base.Gameplay.Shop.BlackMarket;
  using Assets.Model.Base.Gameplay.Static;
  using Assets.Model.Base.Gameplay.Stats;
  using Assets.Model.Base.Gameplay.Technologies;
  using Assets.Model.Base.Gameplay.Trading;
  using Assets.Model.Base.Gameplay.Troops;

  using Json;

  /// <summary>
  /// Данные пользователя
  /// </summary>
  public class UserGameData : IUpdatable<UserGameData>
  {
    #region Fields

    /// <summary>
    /// Overwritten on both full and partial refresh, and the first value folded into CalcHash.
    /// </summary>
    [Json("r")]
    public long Revision;

    /// <summary>
    /// Copied only by the full Update; UpdateOnPartialUserRefresh never stores a time here.
    /// </summary>
    [Json("t")]
    public DateTime NormalizationTime;

    /// <summary>
    /// Replaced only when the incoming value is non-null and not equal to the current one, and that
    /// replacement queues OnMapPosChanged.
    /// </summary>
    [Json("map")]
    public MapPos MapPos;

    /// <summary>
    /// Основные данные пользователя
    /// </summary>
    [Json("a")]
    public UserAccount Account;

    /// <summary>
    /// Общая информация о пользователе
    /// </summary>
    [Json("cd")]
    public UserCommonData CommonData;

    /// <summary>
    /// Информация о клане пользователя
    /// </summary>
    [Json("ld")]
    public UserClanData ClanData;

    /// <summary>
    /// Информация о сообщениях
    /// </summary>
    [Json("md")]
    public UserMessageData MessageData;

    /// <summary>
    /// Информация о секторе
    /// </summary>
    [Json("sd")]
    public Sector Sector;

    /// <summary>
    /// Информация о войсках
    /// </summary>
    [Json("td")]
    public UserTroopsData TroopsData;

    /// <summary>
    /// Информация о торговом центре
    /// </summary>
    [Json("rd")]
    public TradingCenter TradingCenter;

    /// <summary>
    /// Информация о кадрах
    /// </summary>
    [Json("hd")]
    public TechnologyCenter TechnologyCenter;

    /// <summary>
    /// Информация о разработанных технологиях
    /// </summary>
    [Json("dd")]
    public DrawingArchive DrawingArchive;

    /// <summary>
    /// Информация о карте мира
    /// </summary>
    [Json("wd")]
    public UserWorldData WorldData;

    /// <summary>
    /// Информация о строениях
    /// </summary>
    [Json("ad")]
    public ConstructionData ConstructionData;

    /// <summary>
    /// Список пользователей с которыми мог пересеятся юзер
    /// </summary>
    [Json("ku")]
    public KnownUsersData KnownUsersData;

    /// <summary>
    /// Информация о заданиях
    /// </summary>
    [Json("bd")]
    public UserTreasureData TreasureData;

    /// <summary>
    /// Информация о статистике игроков
    /// </summary>
    [Json("pd")]
    public UserStatsData StatsData;

    /// <summary>
    /// Информация о скинах
    /// </summary>
    [Json("sk")]
    public UserCitySkinData CitySkinsData;

    /// <summary>
    /// Информация об артефактах
    /// </summary>
    [Json("ad2")]
    public UserArtifactData ArtifactData;

    /// <summary>
    /// Данные альянса
    /// </summary>
    [Json("aa")]
    public UserAllianceData AllianceData;

    /// <summary>
    /// Данные заданий гильдии
    /// </summary>
    [Json("qd")]
    public UserQuestData QuestData;

    /// <summary>
    /// Данные о предложениях черного рынка
    /// </summary>
    [Json("bm")]
    public UserBlackMarketData BlackMarketData;

    /// <summary>
    /// Данные о рейдах
    /// </summary>
    [Json("ra")]
    public UserRaidData RaidData;

    /// <summary>
    /// Данные о конвертации ресурсов
    /// </summary>
    [Json("bc")]
    public UserResourcesConversionData ResourcesConversionData;

    [Json("gm")]
    public UserGlobalMessageData GlobalMessagesData;

    /// <summary>
    /// Данные программы лояльности
    /// </summary>
    [Json("lp")]
    public UserLoyalityProgramData LoyalityProgramData;

    /// <summary>
    /// Данные о предметах.
    /// </summary>
    [Json(".id")]
    public UserItemsData ItemsData;

    /// <summary>
    /// Данные о герое
    /// </summary>
    [Json(".hd")]
    public UserHeroData HeroData;

    /// <summary>
    /// Информация о приглашениях от пользователей
    /// </summary>
    [Json("id")]
    public UserInvitationData InvitationData;

    /// <summary>
    /// Информация об оккупации/захвате городов
    /// </summary>
    [Json("od")]
    public UserOccupationData OccupationData;

    /// <summary>
    /// Information about cyborgs
    /// </summary>
    [Json("xd")]
    public UserCyborgData CyborgData;

    /// <summary>
    /// Серверные настройки интереса (отправлять или нет уведомления)
    /// </summary>
    [Json("s")]
    public UserGameSettings UserGameSettings;
    #endregion

    #region Logging

    /// <summary>
    /// The logger is keyed by the declaring type, found through reflection, and is used only for
    /// the slow-update warning in Update.
    /// </summary>
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    #endregion

    #region Logic

    #region Alliances

    /// <summary>
    /// Computed properties are marked JsonSkip so they are left out of the serialized data.
    /// </summary>
    [JsonSkip]
    public bool IsInAlliance
    {
      // All four conditions must hold: alliance data present, AllianceId set, RankId set, and a
      // rank that sorts below NonRegisteredRank. A rank equal to or above that value counts as not
      // being a member.
      get { return this.AllianceData != null && this.AllianceData.AllianceId.HasValue && this.AllianceData.RankId.HasValue && this.AllianceData.RankId < AllianceMemberRankId.NonRegisteredRank; }
    }

    /// <summary>
    /// Respond to be false, until admins still not mark to allow achievements allowance.
    /// </summary>
    [JsonSkip]
    public bool IsAllianceAchievementsAvailable
    {
      // Membership comes first, so with no alliance data the flag is never read. Any flag value
      // other than true gives false.
      get { return this.IsInAlliance && this.AllianceData.AchievementsWereGranted == true; }
    }

    #endregion

    /// <summary>
    /// Null until the first GetNormalizableList call and never rebuilt after that.
    /// </summary>
    private List<INormalizable> _normalizableList;

    /// <summary>
    /// The list holds the section instances present at the first call. TroopsData and HeroData must
    /// be non-null by then, because their TroopsFactory and CraftFactory are read while building
    /// it.
    /// </summary>
    public ICollection<INormalizable> GetNormalizableList()
    {
      if (this._normalizableList == null)
      {
        // Order is the normalization order: the per-user aggregators come first and the shared
        // singleton normalizers come after them.
        this._normalizableList = new List<INormalizable>
        {
          //Normalize aggreagators first
          Sector,
          TechnologyCenter,
          TroopsData.TroopsFactory,
          WorldData,
          ConstructionData,
          CommonData,
          HeroData.CraftFactory,
          ArtifactNormalizable.Instance,
          ResourcesConversionNormalizable.Instance,
          ItemsNormalizable.Instance,
          EntityEffectsNormalizer.Instance,
        };
      }
      return this._normalizableList;
    }

    /// <summary>
    /// Stores only the revision. The return value tells the caller whether the partial refresh
    /// carried a normalization time (true when non-null), but the time itself is not kept.
    /// </summary>
    public bool UpdateOnPartialUserRefresh(long revision, DateTime? normalizationTime)
    {
      this.Revision = revision;

      if (normalizationTime != null)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Full refresh: other is the newly received snapshot, and user is the edit context that the
    /// section merges and event queues use.
    /// </summary>
    public void Update(UserEditContext user, UserGameData other)
    {
      // The timing covers the whole merge, including the worker and buying refreshes at the end.
      var sw = Stopwatch.StartNew();
      
      // Both scalars are overwritten without comparison, so a snapshot with an older revision
      // still replaces the current one.
      this.Revision = other.Revision;
      this.NormalizationTime = other.NormalizationTime;

      // A null incoming position keeps the current one, and an equal one causes no event.
      if (other.MapPos != null && !other.MapPos.Equals(this.MapPos))
      {
        this.MapPos = other.MapPos;
        user.Units.OnMapPosChanged.Enqueue();
      }

      // Each section field is passed by ref so the helper can assign to it. The sections are
      // merged in this fixed order, which also sets the order of any events they queue.
      UpdatableUtils.Update(user, ref this.Account, other.Account);
      UpdatableUtils.Update(user, ref this.CommonData, other.CommonData);
      UpdatableUtils.Update(user, ref this.ClanData, other.ClanData);
      UpdatableUtils.Update(user, ref this.MessageData, other.MessageData);

      UpdatableUtils.Update(user, ref this.Sector, other.Sector);
      UpdatableUtils.Update(user, ref this.TroopsData, other.TroopsData);
      UpdatableUtils.Update(user, ref this.TradingCenter, other.TradingCenter);
      UpdatableUtils.Update(user, ref this.TechnologyCenter, other.TechnologyCenter);
      UpdatableUtils.Update(user, ref this.TreasureData, other.TreasureData);
      UpdatableUtils.Update(user, ref this.DrawingArchive, other.DrawingArchive);
      UpdatableUtils.Update(user, ref this.WorldData, other.WorldData);
      UpdatableUtils.Update(user, ref this.ConstructionData, other.ConstructionData);

      UpdatableUtils.Update(user, ref this.KnownUsersData, other.KnownUsersData);
      UpdatableUtils.Update(user, ref this.StatsData, other.StatsData);
      UpdatableUtils.Update(user, ref this.CitySkinsData, other.CitySkinsData);
      UpdatableUtils.Update(user, ref this.ArtifactData, other.ArtifactData);
      UpdatableUtils.Update(user, ref this.AllianceData, other.AllianceData);
      UpdatableUtils.Update(user, ref this.QuestData, other.QuestData);
      UpdatableUtils.Update(user, ref this.BlackMarketData, other.BlackMarketData);
      UpdatableUtils.Update(user, ref this.RaidData, other.RaidData);
      UpdatableUtils.Update(user, ref this.ResourcesConversionData, other.ResourcesConversionData);
      UpdatableUtils.Update(user, ref this.GlobalMessagesData, other.GlobalMessagesData);
      UpdatableUtils.Update(user, ref this.LoyalityProgramData, other.LoyalityProgramData);
      UpdatableUtils.Update(user, ref this.InvitationData, other.InvitationData);
      UpdatableUtils.Update(user, ref this.UserGameSettings, other.UserGameSettings);
      UpdatableUtils.Update(user, ref this.ItemsData, other.ItemsData);
      UpdatableUtils.Update(user, ref this.OccupationData, other.OccupationData);
      UpdatableUtils.Update(user, ref this.CyborgData, other.CyborgData);
      UpdatableUtils.Update(user, ref this.HeroData, other.HeroData);

      // Runs after every section has been merged, so both wrappers see the new data.
      user.Workers.UpdateOnFullUserRefresh();
      user.Buying.UpdateOnFullUserRefresh();

      var totalMs = sw.ElapsedMilliseconds;
      
      // Strictly greater: 100 ms logs nothing and 101 ms logs a warning.
      if (totalMs > 100)
      {
        Log.WarnFormat("FULL USER UPDATE (too slow): {0} ms", totalMs);
      }
    }

    /// <summary>
    /// Мхнкаем данные пользователя. !!!Не забыть учесть все добавленные данные в коммит!!!
    /// </summary>
    public int CalcHash()
    {
      // Each step computes hash = hash * 397 ^ part, and int overflow wraps. With a Revision hash
      // of 1 and a next part of 5, the result is 397 ^ 5 = 392. Reordering the lines changes the
      // result, and a null section contributes 0.
      int hash = this.Revision.GetHashCode();
      hash = (hash * 397) ^ this.NormalizationTime.GetHashCode();
      hash = (hash * 397) ^ (this.MapPos != null ? this.MapPos.GetHashCode() : 0);
      hash = (hash * 397) ^ (this.Account != null ? this.Account.CalcHash() : 0);
      hash = (hash * 397) ^ (this.CommonData != null ? this.CommonData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.ClanData != null ? this.ClanData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.MessageData != null ? this.MessageData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.Sector != null ? this.Sector.CalcHash() : 0);
      hash = (hash * 397) ^ (this.TroopsData != null ? this.TroopsData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.TradingCenter != null ? this.TradingCenter.CalcHash() : 0);
      hash = (hash * 397) ^ (this.TechnologyCenter != null ? this.TechnologyCenter.CalcHash() : 0);
      hash = (hash * 397) ^ (this.TreasureData != null ? this.TreasureData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.DrawingArchive != null ? this.DrawingArchive.CalcHash() : 0);
      hash = (hash * 397) ^ (this.WorldData != null ? this.WorldData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.ConstructionData != null ? this.ConstructionData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.KnownUsersData != null ? this.KnownUsersData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.StatsData != null ? this.StatsData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.CitySkinsData != null ? this.CitySkinsData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.ArtifactData != null ? this.ArtifactData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.AllianceData != null ? this.AllianceData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.QuestData != null ? this.QuestData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.BlackMarketData != null ? this.BlackMarketData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.RaidData != null ? this.RaidData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.ResourcesConversionData != null ? this.ResourcesConversionData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.GlobalMessagesData != null ? this.GlobalMessagesData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.LoyalityProgramData != null ? this.LoyalityProgramData.CalcHash() : 0);
      hash = (hash * 397) ^ (this.UserGameSettings != null ? this.UserGameSettings.CalcHash() : 0);
      // These four sections use GetHashCode rather than CalcHash, so what they add depends on how
      // their types define GetHashCode.
      hash = (hash * 397) ^ (this.ItemsData != null ? this.ItemsData.GetHashCode() : 0);
      hash = (hash * 397) ^ (this.OccupationData != null ? this.OccupationData.GetHashCode() : 0);
      hash = (hash * 397) ^ (this.CyborgData != null ? this.CyborgData.GetHashCode() : 0);
      hash = (hash * 397) ^ (this.HeroData != null ? this.HeroData.GetHashCode() : 0);
      return hash;
    }

    #endregion
  }
}
