/*
 * Puts the different avatar kinds a view can show behind one context: a player, an alliance logo,
 * and mine, monster, tower or raid locations. Each Set overload fills the matching sub-context and
 * records in AvatarType which one is active. Most overloads also update the shown map position,
 * which OnGotoMapClick later uses to open the global map there.
 */
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Monsters;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;

namespace Assets.ViewModel.Base.Controls
{
	public class AvatarExtendedContext : SimpleContext
	{
		/// <summary>
		/// Holds an AvatarTypes value cast to int; only the sub-context it names is current, and
		/// the others keep whatever they were last given.
		/// </summary>
		public readonly IntProperty AvatarType = new IntProperty();
		public readonly AvatarContext UserAvatarContext = new AvatarContext();
		public readonly LocationAvatarContext RaidLocationAvatarContext = new LocationAvatarContext();
		public readonly LocationAvatarContext MineLocationAvatarContext = new LocationAvatarContext();
		public readonly TowerAvatarContext TowerAvatarContext = new TowerAvatarContext();
		public readonly AllianceEmblemContext AllianceEmblemContext = new AllianceEmblemContext();

		public readonly StringProperty MapPosString = new StringProperty();
		public readonly MapPosProperty MapPosValue = new MapPosProperty();

		public AvatarExtendedContext()
		{
		}

		public void Set(UserNote userNote)
		{
			UserAvatarContext.Set(userNote);
			AvatarType.Set((int) AvatarTypes.UserAvatar);
			ApplyMapPos(userNote?.MapPos);
		}

		/// <summary>
		/// Leaves the map position unchanged, so it still shows the one from the previous Set call.
		/// </summary>
		public void Set(AllianceNote allianceNote)
		{
			AllianceEmblemContext.Set(allianceNote);
			AvatarType.Set((int) AvatarTypes.AllianceLogo);
		}

		public void Set(LocationNote locationNote)
		{
			if (locationNote == null)
				return;

			// Monsters reuse the mine sub-context and type. A location that is none of these keeps
			// the previous AvatarType but still gets its map position.
			if (locationNote.IsMine)
			{
				MineLocationAvatarContext.Set(locationNote);
				AvatarType.Set((int)AvatarTypes.MineLocation);
			}
			else if (locationNote.IsTower || locationNote.IsWonder)
			{
				TowerAvatarContext.Set(locationNote);
				AvatarType.Set((int)AvatarTypes.TowerLocation);
			}
			else if (locationNote.IsMonster)
			{
				MineLocationAvatarContext.SetMonster(locationNote.MonsterInfo);
				AvatarType.Set((int)AvatarTypes.MineLocation);
			}

			ApplyMapPos(locationNote.MapPos);
		}

		public void Set(BattleResult.LocationReportInfo mine)
		{
			AvatarType.Set((int) AvatarTypes.MineLocation);
			MineLocationAvatarContext.Set(mine);
			ApplyMapPos(mine.Pos);
		}

		public void Set(RaidLocation raidLocation)
		{
			RaidLocationAvatarContext.Set(raidLocation);
			AvatarType.Set((int)AvatarTypes.RaidLocation);
			ApplyMapPos(raidLocation?.MapPos);
		}

		public void SetMorgana()
		{
			UserAvatarContext.SetMorgana();
			AvatarType.Set((int) AvatarTypes.UserAvatar);
			ApplyMapPos(null);
		}

		public void SetShadow()
		{
			UserAvatarContext.SetShadow();
			AvatarType.Set((int) AvatarTypes.UserAvatar);
			ApplyMapPos(null);
		}

		private void ApplyMapPos(MapPos pos)
		{
			// Example: position (12, 40) gives "x12; y40", while no position gives "x?; y?" and an
			// empty MapPos value.
			string x = "?";
			string y = "?";

			if (pos != null)
			{
				MapPosValue.Set(pos, 0);
				x = pos.X.ToString();
				y = pos.Y.ToString();
			}
			else
				MapPosValue.Set(new MapPos(), 0);

			MapPosString.Set(string.Format("{0}{1}; {2}{3}", "x", x, "y", y));
		}

		public void OnGotoMapClick()
		{
			if (MapPosValue == null)
				return;

			// Opens the map at the last applied position, so after SetMorgana or SetShadow it uses
			// the empty MapPos.
			AppViewModel.SceneManager.OpenMap(MapPosValue.GetPos(), GlobalMapContext.GlobalMapStates.Normal, true);
			AppViewModel.Forms.Close();
			AppViewModel.CloseAllPopups();
		}

		/// <summary>
		/// The int stored in AvatarType is the member's position here, so reordering members
		/// changes the stored values.
		/// </summary>
		public enum AvatarTypes
		{
			UserAvatar,
			RaidLocation,
			MineLocation,
			TowerLocation,
			AllianceLogo
		}
	}
}
