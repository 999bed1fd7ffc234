/*
 * Builds the view of a single alliance, chosen by State.AllianceId, and handles the join actions
 * offered from it. Refresh first fills the properties from the cached alliance note in
 * AppModel.AllianceNotes. It then sends AllianceVisitCmd, and on success overwrites the rating,
 * territory, description, academy and member counts with the server data. JoinAcademy and
 * RequestClanMembership check the user's level and alliance status before sending their commands.
 * The click handlers open related forms and pass them the same alliance id.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans.MyClan;
using Assets.ViewModel.Base.Forms.Common;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Assets.ViewModel.Base.Forms.Embassy.EmbassyItems;
using Assets.ViewModel.Base.Forms.Wonder;

namespace Assets.ViewModel.Base.Forms.Clans
{
	[DependsOnModel( typeof(AllianceNoteManager), typeof(LocationNoteManager) )]
	public class ClanDescriptionFormContext: FormContext<ClanDescriptionFormContext.State>
	{
		public readonly StringProperty ClanName = new StringProperty();
		public readonly IntProperty PlaceInRating = new IntProperty();
		public readonly StringProperty InfluenceArea = new StringProperty();
		public readonly Collection<ClanAchievementContext> Achievements = new Collection<ClanAchievementContext>();
		public readonly StringProperty Description = new StringProperty();
		public readonly AllianceEmblemContext ClanIcon = new AllianceEmblemContext();
		public readonly StringProperty RequiredLevel = new StringProperty();
		public readonly BoolProperty AcademyAvailable = new BoolProperty();
		public readonly BoolProperty IsMyAlliance = new BoolProperty();
		public readonly StringProperty Members = new StringProperty();
		public readonly StringProperty Trainee = new StringProperty();
		public readonly BoolProperty AcademyEnabled = new BoolProperty();
		public readonly BoolProperty CanChangeSettings = new BoolProperty();


		public readonly WonderKingContext KingData = new WonderKingContext();

		protected override void Initialize( Model.Base.Gameplay.UserReadContext user )
		{
			CanGoBack.Set( true );
		}

		protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
		{
		}
		
		protected override void Refresh( Model.Base.Gameplay.UserReadContext user )
		{
			// If the note is not cached, Refresh returns early: every property keeps its previous
			// value and no visit command is sent.
			var allianceNote = AppModel.AllianceNotes[CurrentState.AllianceId];
			if ( allianceNote == null )
			{
				return;
			}

			ClanName.Set(allianceNote.Name);
			// The tower count is only shown until the visit succeeds, when it is replaced by the
			// territory string built from the rating value.
			InfluenceArea.Set(allianceNote.TowersCount);

            KingData.Set(allianceNote);
            ClanIcon.Set(allianceNote);

		    // A fresh collection is set so that each Refresh rebuilds the achievements instead of
		    // appending to the old items.
		    Achievements.Set(new Collection<ClanAchievementContext>());
            // When the note has no RequiredMemberLevel, the static minimum is used, so a null
            // requirement and a minimum of 10 show 10 between the colour tag and the closing [-].
            RequiredLevel.Set(string.Format("{0} {1}{2} {3}[-]", Localizer.Instance.Localize("forms-formConculate_groupCreateAlliance_forEntry"), "[82BDF9]", allianceNote.RequiredMemberLevel ?? StaticData.Current.AllianceData.MinimumMemberLevel, Localizer.Instance.Localize("forms-common_level")));
		    // The form only counts as the user's own alliance when the user has an alliance and
		    // its id equals the viewed one.
		    IsMyAlliance.Set(user.Alliance.HasAlliance && CurrentState.AllianceId == user.Alliance.Id);

		    foreach (AllianceAchievementType achievement in StaticData.Current.AllianceData.AchievementTypes)
		    {
			    var context = new ClanAchievementContext();
                // Achievement type ids start at 1 while the levels array starts at 0, so TypeId 3
                // reads index 2.
                context.Set(achievement, allianceNote.CompletedAchievementLevels[(int)achievement.TypeId - 1]);
			    Achievements.Add(context);
		    }
			
			new AllianceVisitCmd(CurrentState.AllianceId).IfOk(cmd =>
			{
				var visitCmd = (AllianceVisitCmd)cmd;
				
				// The rating position is zero-based, so the top alliance shows as place 1.
				PlaceInRating.Set(visitCmd.Dto.RatingLevelPos + 1);
				InfluenceArea.Set(AllianceInfoHelper.GetAllianceOccupiedTerritoryString(visitCmd.Dto.RatingValue));
				Description.Set(visitCmd.Dto.GameData.AppearanceData.ExtendedDescription);

				var academy = visitCmd.Dto.GameData.AcademyData;
				// Joining needs free places as well: an enabled academy with CurrentCapacity 0 is
				// enabled but not available, and null academy data makes both false.
				AcademyAvailable.Set(academy != null && academy.AcademyEnabled && academy.CurrentCapacity > 0);
				AcademyEnabled.Set(academy != null && academy.AcademyEnabled);

				var members = visitCmd.Dto.GameData.MembershipData.Members;
				var traineeCount = members.Count(m => m.RankId == AllianceMemberRankId.Trainee);
				// Trainees counted in the visit data are subtracted from the note's total, so 30
				// members with 5 trainees shows "25 / limit".
				var membersCount = allianceNote.MembersCount - traineeCount;

				Members.Set(membersCount + " / " + allianceNote.MembersLimit);
				// AcademyEnabled was set just above, so Trainee is null whenever the academy is
				// off.
				Trainee.Set(AcademyEnabled ? traineeCount + " / " + StaticData.Current.AllianceData.AcademyLimit : null);
			}).Execute();
		}

		/// <summary>
		/// Refuses with a notification if the user is already in an alliance or is below the
		/// minimum level. On success it opens the clan form on the MyClan tab and pushes a success
		/// notice.
		/// </summary>
		public void JoinAcademy()
		{
			// The user context is disposed when the using block ends, so all user checks happen
			// inside it.
			using ( var user = AppModel.EditUserOrUseCurrent() )
			{
				if ( user.Alliance.HasAlliance )
				{
					AppModel.Notifications.Push( "formConculate_groupCreateAlliance_allianceListItemRendererView_enter03", NotificationGroupId.None );
					return;
				}

				if ( user.Experience.Level < StaticData.Current.AllianceData.MinimumMemberLevel )
				{
					AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-formConculate_groupAlliance_lowUserLevel", StaticData.Current.AllianceData.MinimumMemberLevel), NotificationGroupId.Alliance);
					return;
				}
			}

			// A missing note or a disabled academy ends the call silently, without any
			// notification.
			var allianceNote = AppModel.AllianceNotes[CurrentState.AllianceId];
			if (allianceNote == null || allianceNote.AcademyData == null || !allianceNote.AcademyData.AcademyEnabled)
			{
				return;
			}

			new AllianceJoinAcademyCmd( allianceNote ).IfOk( cmd =>
			{
				AppViewModel.Forms.Open(FormType.ClanForm, new ClanContext.State
				{
					TabToOpen = ClanContext.Tab.MyClan,
					NeedToGoBack = true
				});

				AppModel.Notifications.Push( "forms-formClan-notifyJoinAcademySucces", NotificationGroupId.Alliance );
			} ).Execute();			
		}

		/// <summary>
		/// The level check runs before the alliance check, so a low-level user who is already in an
		/// alliance only sees the level message.
		/// </summary>
		public void RequestClanMembership()
		{
			using ( var user = AppModel.EditUserOrUseCurrent() )
			{
				if ( user.Experience.Level < StaticData.Current.AllianceData.MinimumMemberLevel )
				{
					AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-formConculate_groupCreateAlliance_levelMember01", StaticData.Current.AllianceData.MinimumMemberLevel), NotificationGroupId.Alliance);
					return;
				}
				else if ( user.Alliance.HasAlliance )
				{
					AppModel.Notifications.Push( "formConculate_groupCreateAlliance_allianceListItemRendererView_enter03", NotificationGroupId.None );
					return;
				}

				var note = AppModel.AllianceNotes[CurrentState.AllianceId];
				if ( note == null )
				{
					// A missing note pushes a notice but does not return, so the request command
					// is still sent.
					AppModel.Notifications.Push( "Alliance_Deleted", NotificationGroupId.None );
				}
			}			

			new AddAllianceRequestCmd( CurrentState.AllianceId ).IfOk( cmd =>
			{
				AppModel.Notifications.Push( "forms-formConculate_groupCreateAlliance_allianceListItemRendererView_enter02", NotificationGroupId.Alliance );
			} ).Execute();
		}

		public void OnMembersClick()
		{
			AppViewModel.Forms.Open( FormType.ClanMembersForm, new ClanMembersFormContext.State { AllianceId = CurrentState.AllianceId } );
		}

		public void OnEmittersClick()
		{
			AppViewModel.Forms.Open( FormType.ClanEmittersForm, new ClanEmittersFormContext.State { AllianceId = CurrentState.AllianceId } );
		}

		#region Nested types

		/// <summary>
		/// The alliance id is read by Refresh, by the join commands and by the forms opened from
		/// here.
		/// </summary>
		public class State
		{
			public long AllianceId;
		}

		#endregion

		/// <summary>
		/// Opens the wonder info form on its Bonuses tab for the note returned by GetWonderNote,
		/// and does nothing when there is none.
		/// </summary>
		public void OnBonusNameClick()
		{
			var note = AppModel.LocationNotes.GetWonderNote();
			if ( note == null )
			{
				return;
			}

			AppViewModel.Forms.Open( FormType.WonderInfoForm, new WonderInfoContext.State
			{
				TabToOpen = WonderInfoContext.Tab.Bonuses,
				WonderId = note.Id
			} );
		}
	}
}
