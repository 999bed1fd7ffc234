/*
 * Turns game timers (building and research completion, biochip conversion, troop queues, crafting,
 * hero energy) into scheduled local notifications. Each public Schedule/Cancel pair builds its
 * notification id from the object's id, masked to 24 bits and OR-ed with a category flag. The same
 * object therefore maps to the same id, and a new schedule replaces the earlier one. The private
 * Schedule localizes the text, measures the time left against server time when the app model is
 * active, and drops timers that are already due. It then cancels the old id and passes the
 * platform call to the main thread.
 */
namespace Assets.Model.Base.Common.Notifications
{
	using Assets.Dependencies.Notifications;

	using Assets.Model.Base.Common.Localization;
	using Assets.Model.Base.Common.Settings;
	using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
	using Assets.Model.Base.Gameplay.Hero.Data;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.Model.Base.Gameplay.Troops;
	using System;
	using System.Collections.Generic;

	public class LocalNotificationsManager
	{
		#region Constants

		/// <summary>
		/// Keeps the low 24 bits of an object id before a category flag is OR-ed in; e.g.
		/// 0x12345678 &amp; IdMask gives 0x345678.
		/// </summary>
		private const int IdMask = 0xFFFFFF;

		private const int BuildingFlag = 0x40000000;

		private const int DailyFlag = 0x20000000;

		private const int ResearchFlag = 0x10000000;

		private const int SkillFlag = 0x08000000;

		private const int TroopsFlag = 0x04000000;

		private const int CustomFlag = 0x02000000;

		private const int UnitFlag = 0x01000000;

		private const int BiochipsFlag = 0x00800000;

		private const int CraftFlag = 0x00400000;

		/// <summary>
		/// Keyed by (int)NotificationType rather than by notification id, and guarded by locking on
		/// the dictionary itself.
		/// </summary>
		private readonly Dictionary<int, DateTime> _notificationsTime = new Dictionary<int, DateTime>();

		//custom notifications (daily notifications)

		private const int SecondDayNotification = CustomFlag | 1;

		/// <summary>
		/// Custom ids are CustomFlag plus a small fixed index instead of a masked object id.
		/// </summary>
		private const int ThirdDayNotification = CustomFlag | 2;

		private const int SeventDayNotification = CustomFlag | 3;

		private const int TwentyEighthDayNotification = CustomFlag | 4;

		//agressive novice protection notificaitons
		private const int NoviceProtection2DaysLeft = CustomFlag | 10;
		private const int NoviceProtection1DaysLeft = CustomFlag | 11;
		private const int NoviceProtection10HoursLeft = CustomFlag | 12;
		private const int NoviceProtection5HoursLeft = CustomFlag | 13;
		private const int NoviceProtection1HourLeft = CustomFlag | 14;

		private const int ResourcesConversionFinished = CustomFlag | 20;
		private const int RobberyAvailable = CustomFlag | 21;
		private const int DailyQuestsRefresh = CustomFlag | 22;
		private const int AggressivePackExpired = CustomFlag | 23;
		private const int LoyaltyProgramExpired = CustomFlag | 24;
		private const int AddedNewRaidLocations = CustomFlag | 25;
		private const int ChestUpdated = CustomFlag | 26;
		private const int GiftsAvailable = CustomFlag | 27;

		/// <summary>
		/// CustomFlag | 28 gives 0x0200001C, a single fixed id, so only one energy notification can
		/// be pending.
		/// </summary>
		private const int HeroEnergyRestored = CustomFlag | 28;

		#endregion

		#region Buildings

		public void ScheduleBuilding(int buildingId, int typeId, int level, DateTime finishTime)
		{
			var bot = StaticData.GetObjectType( typeId );

			// The key is the building instance id, so each building has its own slot; level 1
			// picks the "finished" text and any other level picks the "upgraded" text.
			var id = ( buildingId & IdMask ) | BuildingFlag;
			if( level == 1 )
				Schedule( NotificationType.Client_BuildingFinished, id, finishTime, "notifications-construction_building", bot.Name );
			else
				Schedule( NotificationType.Client_BuildingUpgraded, id, finishTime, "notifications-construction_upgrade", bot.Name );
		}

		public void CancelBuilding(int buildingId)
		{
			Cancel( ( buildingId & IdMask ) | BuildingFlag );
		}

		#endregion

		#region Research

		public void ScheduleResearch(int typeId, int level, DateTime finishTime)
		{
			var bot = StaticData.GetObjectType( typeId );

			// The key is the technology type id, so there is one slot per technology, not per
			// level.
			var id = ( typeId & IdMask ) | ResearchFlag;
			if( level == 1 )
				Schedule( NotificationType.Client_TechnologyFinished, id, finishTime, "notifications-technologie_research", bot.Name );
			else
				Schedule( NotificationType.Client_TechnologyUpgraded, id, finishTime, "notifications-technologie_upgrade", bot.Name );
		}

		public void CancelResearch(int typeId)
		{
			Cancel( ( typeId & IdMask ) | ResearchFlag );
		}

		#endregion

		#region BiochipsConversion

		public void ScheduleBiochipsConversion(int typeId, DateTime finishTime)
		{
			Schedule( NotificationType.ResourcesConversion_Job_Finished, ( typeId & IdMask ) | BiochipsFlag, finishTime, "notifications-resourcesConversion_jobFinished" );
		}

		public void CancelBiochipsConversion(int typeId)
		{
			Cancel( ( typeId & IdMask ) | BiochipsFlag );
		}

		#endregion

		#region Troops

		public void ScheduleTroops(TroopsQueueTypeId troopsQueueType, DateTime finishTime)
		{
			Schedule( NotificationType.Client_TroopsQueueFinished, ( (int)troopsQueueType & IdMask ) | TroopsFlag, finishTime, "notifications-troops_buy" );
		}

		public void CancelTroops(TroopsQueueTypeId troopsQueueType)
		{
			Cancel( ( (int)troopsQueueType & IdMask ) | TroopsFlag );
		}

		#endregion

		#region Craft

		public void ScheduleCraft(int itemId, DateTime finishTime)
		{
			// A null item skips scheduling; the name fills the localized message.
			var item = StaticData.Current.HeroData.HeroItemById[ itemId ];

			if (item != null)
			Schedule(NotificationType.Client_CraftFinished, (itemId & IdMask) | CraftFlag, finishTime, "notification-craft_finished", item.Name);
		}

		public void CancelCraft(int itemId)
		{
			Cancel( (itemId & IdMask) | CraftFlag);
		}

		#endregion

		#region Hero Energy

		public void ScheduleHeroEnergyRestoration(DateTime finishTime)
		{
			Schedule( NotificationType.Client_EnergyRestored, HeroEnergyRestored, finishTime, "notification-hero_energy_restored" );
		}

		public void CancelHeroEnergyRestoration()
		{
			Cancel( HeroEnergyRestored );
		}

		#endregion

		#region Clear

		/// <summary>
		/// Only forgets the per-type finish times used by CheckLastNotification; notifications
		/// already scheduled stay pending.
		/// </summary>
		public void Clear()
		{
			lock( _notificationsTime )
			{
				_notificationsTime.Clear();
			}
		}

		#endregion

		#region CheckLastNotificationTime

		/// <summary>
		/// Returns false when a finish time for this type is already stored and the new one is less
		/// than 10 minutes after it. An earlier time counts too, because the difference is
		/// negative. E.g. stored 12:00, new 12:05 gives false and keeps 12:00; new 12:15 gives true
		/// and stores 12:15.
		/// </summary>
		public bool CheckLastNotification(NotificationType typeId, DateTime finishTime)
		{
			lock( _notificationsTime )
			{
				DateTime time;
				if( _notificationsTime.TryGetValue( (int)typeId, out time ) && ( finishTime - time ) < TimeSpan.FromMinutes( 10 ) )
					return false;

				_notificationsTime[ (int)typeId ] = finishTime;
				return true;
			}
		}

		#endregion

		private static void Schedule(NotificationType typeId, int id, DateTime finishTime, string localizationKey, params object[] objects)
		{
			var now = DateTime.UtcNow;
			var title = "TD: Reborn";
			var message = Localizer.Instance.Localize( localizationKey, objects );
			// Stays -1 when the game server settings or their segments are missing.
			var serverId = -1;

			if( AppModel.IsActive )
				now = AppModel.ServerTime.UtcNow;

			// The cast truncates toward zero, so 0.9 s left becomes 0 and nothing is scheduled.
			var timeToFinishSec = (int)( finishTime - now ).TotalSeconds;
			if( timeToFinishSec <= 0 )
				return;

			var gameServerSettings = AppModel.Settings.GameServer;

			if( gameServerSettings != null && gameServerSettings.Segments != null )
				serverId = gameServerSettings.Segments.CurrentId;

			// Removes any pending notification with the same id, so rescheduling an object leaves
			// only the new time.
			Cancel( id );

			// The lambda captures the values computed here; the platform call runs on the main
			// thread, now or later.
			AppModel.MainThread.DispatchOrEnqueue("LocalNotificationsManager.Schedule", () => LocalNotifications.Schedule( id, true, title, message, timeToFinishSec, (int)typeId, serverId));
		}
				
		private static void Cancel(int id)
		{
			// Cancel goes through the same main-thread queue as Schedule.
			AppModel.MainThread.DispatchOrEnqueue( "LocalNotificationsManager.Cancel", () => LocalNotifications.Cancel( id ) );
		}
	}
}
