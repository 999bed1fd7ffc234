/*
 * Fills a location avatar's bound properties (level, avatar index, texture name, attacking flag)
 * from one of three sources: a raid location, a location note with a mine, or a mine entry from a
 * battle report. SetMonster can then override the level and texture. Each Set overload stores its
 * source so that OnAvatarClick can pick a popup or a notification. OnAvatarClick checks the note
 * first, then the raid location, then the report mine.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Controls.MainScene.Map;

namespace Assets.ViewModel.Base.Controls
{
	public class LocationAvatarContext : SimpleContext
	{
		/// <summary>
		/// Maps an icon key to a sprite name for SetIcon. A key that is not in the table is used as
		/// the texture name unchanged.
		/// </summary>
		public static readonly Dictionary<string, string> IconMapping = new Dictionary<string, string>
		{
			{"loc_icon_1",  "gm_m_uran_01"},
			{"loc_icon_2",  "gm_m_uran_02"},
			{"loc_icon_3",  "gm_m_uran_03"},
			{"loc_icon_4",  "gm_m_uran_04"},
			{"loc_icon_11", "gm_m_titan_01"},
			{"loc_icon_12", "gm_m_titan_02"},
			{"loc_icon_13", "gm_m_titan_03"},
			{"loc_icon_14", "gm_m_titan_04"},
			{"loc_icon_21", "gm_m_credit_01"},
			{"loc_icon_22", "gm_m_credit_02"},
			{"loc_icon_23", "gm_m_credit_03"},
			{"loc_icon_24", "gm_m_credit_04"},
			{"loc_icon_31", "gm_m_goldMoney_01"},
			{"loc_icon_32", "gm_m_goldMoney_02"},
			{"loc_icon_33", "gm_m_goldMoney_03"},
			{"loc_icon_34", "gm_m_goldMoney_04"},
			{"loc_icon_41", "gm_m_artifact_01"},
			{"loc_icon_42", "gm_m_artifact_02"},
			{"loc_icon_43", "gm_m_artifact_03"},
			{"loc_icon_44", "gm_m_artifact_04"},
			{"loc_icon_51", "gm_m_bio_01"},
			{"loc_icon_52", "gm_m_bio_02"},
			{"loc_icon_53", "gm_m_bio_03"},
		};

		private RaidLocation _raidLocation;
		private LocationNote _locationNote;
		private BattleResult.LocationReportInfo _mineInfo;

		public readonly IntProperty Level = new IntProperty();
		public readonly IntProperty AvatarIndex = new IntProperty();
		public readonly StringProperty TextureName = new StringProperty();
		public readonly BoolProperty IsAttacking = new BoolProperty();

		public void Set(RaidLocation raidLocation)
		{
			// A null raid location leaves the stored source and every property as they were.
			if (raidLocation == null)
				return;
			
			_locationNote = null;
			// Only the note is cleared here, so a report mine stored earlier stays set, although
			// it is checked after the raid location on click.
			_raidLocation = raidLocation;
			
			Level.Set(raidLocation.Level);
			IsAttacking.Set(raidLocation.KindId == RaidLocationKindId.Attacking);
			
			// IsAttacking is set on the line above because its value is passed here.
			TextureName.Set(GlobalMapUtils.GetRaidLocationSpriteName(
				raidLocation.Closed, (int) raidLocation.TypeId, raidLocation.StoryInfo != null, IsAttacking));
		}

		public void Set(LocationNote locationNote)
		{
			// This returns before any field changes, so the previous source stays in effect.
			if (locationNote == null || locationNote.MineInfo == null)
				return;

			_locationNote = locationNote;
			_raidLocation = null;

			var mineType = Model.Base.Gameplay.Static.StaticData.Current.MineData.GetMineType(locationNote.MineInfo.TypeId);

			// The fields are already updated here, so the note still drives clicks even though the
			// displayed properties stay as they were.
			if (mineType.ResourceType == null)
				return;

			AvatarIndex.Set((int) mineType.Kind);
			IsAttacking.Set(false);
			
			SetIcon(locationNote.Icon);
		}

		public void Set(BattleResult.LocationReportInfo mine)
		{
			// The report mine is stored before the type check, so a click still gives the
			// mine-not-found notice when its type is unknown.
			_mineInfo = mine;
			var mineType = Model.Base.Gameplay.Static.StaticData.Current.MineData.GetMineType(mine.TypeId);

			if (mineType == null || mineType.ResourceType == null)
				return;

			AvatarIndex.Set((int) mineType.Kind);
			IsAttacking.Set(false);

			SetIcon(mine.Icon);
		}

		private void SetIcon(string icon)
		{
			// A null icon leaves the current texture in place.
			if (icon != null && IconMapping.ContainsKey(icon))
				TextureName.Set(IconMapping[icon]);
			else if(icon != null)
				TextureName.Set(icon);
		}

		/// <summary>
		/// This replaces only Level and TextureName. It leaves the stored source alone, so clicks
		/// follow the last Set call.
		/// </summary>
		public void SetMonster(LocationNoteMonsterData monsterData)
		{
			Level.Set(Model.Base.Gameplay.Static.StaticData.Current.MonsterData.GetMonsterType(monsterData.MonsterTypeId).Level);
			TextureName.Set(Model.Base.Gameplay.Static.StaticData.Current.MonsterData.GetMonsterSkinType(monsterData.MonsterSkinTypeId).SmallUrl);
		}

		public void OnAvatarClick()
		{
			// A note without a map position falls through to the raid and report-mine branches.
			if (_locationNote != null && _locationNote.MapPos != null)
			{
				if (!Model.Base.AppModel.LocationNotes.MineIsActive(_locationNote))
				{
					Model.Base.AppModel.Notifications.Push("model-logic-errorManager-mineNotFound");
					return;
				}

				AppViewModel.Popups.Open(PopupType.GlobalMapLocationMenuPopup, _locationNote);
			}
			else if (_raidLocation != null)
			{
				// A closed raid location gives a notification instead of opening its menu.
				if (_raidLocation.Closed)
					Model.Base.AppModel.Notifications.Push("Raid_RaidLocationNotFound");
				else
					AppViewModel.Popups.Open(PopupType.GlobalMapRaidLocationMenuPopup, _raidLocation);
			}
			else if (_mineInfo != null)
				Model.Base.AppModel.Notifications.Push("model-logic-errorManager-mineNotFound");
		}
	}
}
