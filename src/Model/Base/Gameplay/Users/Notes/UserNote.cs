/*
 * Holds a compact, JSON-serialized summary of one user: identity, level, sector, map position,
 * alliance membership, recent robbery and missile-strike dates, and shield expiry. A note is
 * either read from server data or built from a full User, whose game data Update copies field by
 * field.
 */
namespace Assets.Model.Base.Gameplay.Users.Notes {
	using System;
	using System.Linq;
	using Assets.Model.Base.Gameplay.Alliances.Data;
	using Assets.Model.Base.Gameplay.Items.Data;
	using Assets.Model.Base.Gameplay.Map;
	using Assets.Model.Base.Gameplay.Misc;
	using Assets.Model.Base.Gameplay.Users.Data;
	using Json;

	public class UserNote : INote {
		[Json("i")]
		public long Id { get; set; }

		[Json("g")]
		public int SegmentId;
		[Json("v")]
		public long Revision;
		[Json("s")]
		public string SocialId;
		[Json("p")]
		public string PhotoUrl;
		[Json("r")]
		public DateTime RegistrationTime;
		/// <summary>
		/// SectorAvatar and SectorSkinId start at "1" and -1 until data overwrites them; Update
		/// sets the avatar but not the skin id.
		/// </summary>
		[Json("u")] public string SectorAvatar = "1";
		[Json("l")]
		public int Level;
		[Json("n")]
		public string UserName;
		[Json("a")]
		public string SectorName;
		[Json("m")]
		public MapPos MapPos;
		[Json(".a")]
		public bool IsPublicAdmin;

		[Json("x")]
		public long? AllianceId;
		[Json("y")]
		public AllianceMemberRankId? AllianceRankId;

		[Json("k")]
		public DateTime? LastSectorRobberyDate;

		[Json(".m")]
		public DateTime? LastSectorMissileStrikeDate;

		[Json("o")]
		public long? OccupantUserId;

		[Json(".p")]
		public DateTime? SectorShieldUntil;

		[Json(".hl")]
		public int? HeroLevel;

		[Json(".hs")]
		public int? HeroSkinTypeId;

		[Json("si")] public int SectorSkinId = -1;
		public bool IsSectorShieldActive {
			get {
				// Active only while the shield end time lies after the current server time; null
				// means no shield.
				return SectorShieldUntil != null && (SectorShieldUntil.Value - AppModel.ServerTime.UtcNow).TotalSeconds > 0;
			}
		}

		public bool IsDemoUser {
			get { return Id == 0; }
		}

		public UserNote() {
		}

		public UserNote(User user, int segmentId) {
			Id = user.Id;
			SegmentId = segmentId;
			SocialId = user.SocialData.SocialId;
			UserName = user.SocialData.FullName;
			Update(user.GameData);
		}

		/// <summary>
		/// Overwrites the summary fields from the game data; the shield end time comes from the
		/// first active item with the SectorShield effect.
		/// </summary>
		public void Update(UserGameData gameData) {
			Revision = gameData.Revision;
			RegistrationTime = gameData.CommonData.RegistrationTime;
			Level = gameData.Account.Level;
			SectorName = gameData.Sector.Name;
			SectorAvatar = gameData.Sector.Avatar;
			MapPos = gameData.MapPos;
			AllianceId = gameData.AllianceData.AllianceId;
			AllianceRankId = gameData.AllianceData.RankId;
			LastSectorRobberyDate = gameData.WorldData.LastSectorRobberyDate;
			LastSectorMissileStrikeDate = gameData.WorldData.LastSectorMissileStrikeDate;

			if (gameData.ItemsData != null && gameData.ItemsData.ActiveItems != null) {
				var shieldItem = gameData.ItemsData.ActiveItems.FirstOrDefault(i => i.Type.EffectTypeId == ItemEffectTypeId.SectorShield);

				// Without such an item, SectorShieldUntil keeps its previous value rather than
				// being cleared.
				if (shieldItem != null) {
					SectorShieldUntil = shieldItem.FinishesAt;
				}
			}

		}
		public enum UserNoteStatus {
			ThisUser,
			DemoUser,
			Ally,
			Helper,
			Enemy,
			Foe,
			Friend,
			EmbassyFriend,
			NewUser,
			UnknownUser,
		}
	}
}
