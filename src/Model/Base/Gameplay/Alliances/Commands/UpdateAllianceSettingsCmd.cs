/*
 * Sends alliance settings changes and mirrors them locally once the server accepts them. Null or
 * absent optional values leave the matching local field unchanged, but NewMembersEnabled is always
 * written. When a description is given, the constructor replaces the NewMembersEnabled argument
 * with the current local value before sending. A custom logo also updates the cached alliance
 * note, and the chat tab can be switched when the academy is off.
 */
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class UpdateAllianceSettingsCmd : AllianceCmd<UpdateAllianceSettingsCmd.Input>
	{
		/// <summary>
		/// Request body. OnOkPartial treats a null string, nullable or object field here as "leave
		/// unchanged".
		/// </summary>
		public class Input
		{
			[JsonAttribute("d")]
			public string Description;
			[JsonAttribute("e")]
			public string ExtendedDescription;
			[JsonAttribute("r")]
			public int? RequiredMemberLevel;
			[JsonAttribute("n")]
			public bool NewMembersEnabled;
			[JsonAttribute("l")]
			public Language? Language;
			[JsonAttribute("a")]
			public AllianceAcademyData AcademyData;
			[JsonAttribute(".f")]
			public string Logo;
			[JsonAttribute(".s")]
			public bool CustomLogoSkipped;
		}

		private readonly Input _input;

		public UpdateAllianceSettingsCmd(string description, string extentedDescription, int? requiredMemberLevel = null,
			bool newMembersEnabled = true, Language? language = null, AllianceAcademyData academyData = null, string customLogo = null, bool customLogoSkipped = false)
		{
			_input = new Input
			{
				Description = description,
				ExtendedDescription = extentedDescription,
				RequiredMemberLevel = requiredMemberLevel,
				NewMembersEnabled = newMembersEnabled,
				Language = language,
				AcademyData = academyData,
				Logo = customLogo,
				CustomLogoSkipped = customLogoSkipped
			};

			// Reads the current user state only to decide the NewMembersEnabled value that is
			// sent.
			using (var userCtx = AppModel.ReadUser())
			{
				// When a description is supplied, the caller's flag is overwritten. For example,
				// if the default true is passed but the alliance currently has false, false is
				// sent and stored.
				if (_input.Description != null)
				{
					_input.NewMembersEnabled = userCtx.Alliance.Membership.NewMembersEnabled;
				}
			}

			Init("Alliance.UpdateSettings", _input);
		}

		protected override void OnOkPartial()
		{
			using (var userCtx = AppModel.EditUser())
			{
				if (_input.Description != null)
				{
					userCtx.Alliance.Appearance.Description = _input.Description;
				}

				if (_input.ExtendedDescription != null)
				{
					userCtx.Alliance.Appearance.ExtendedDescription = _input.ExtendedDescription;
				}

				if (_input.RequiredMemberLevel != null)
				{
					userCtx.Alliance.Membership.RequiredMemberLevel = _input.RequiredMemberLevel;
				}

				if (_input.Language != null)
				{
					userCtx.Alliance.Membership.Language = _input.Language.Value;
				}

				if (_input.AcademyData != null)
				{
					userCtx.Alliance.SetAcademyData(_input.AcademyData);
				}

				// A new logo sets both the logo name and IsCustomLogo, on the user's alliance and
				// on its cached note. CustomLogoSkipped is recorded only when no logo was given.
				if (_input.Logo != null)
				{
					userCtx.Alliance.Appearance.Logo = _input.Logo;
					userCtx.Alliance.Appearance.IsCustomLogo = true;

					var note = AppModel.AllianceNotes[userCtx.Alliance.Id];
					// The note lookup may yield null, and in that case only the user's own
					// appearance data is updated.
					if (note != null)
					{
						note.Logo = _input.Logo;
						note.IsCustomLogo = true;
					}
				}
				else if (_input.CustomLogoSkipped)
				{
					userCtx.Alliance.Appearance.CustomLogoSkipped = true;
				}

				// Written on every success because it has no null check; when a description was
				// sent, this is the unchanged current value.
				userCtx.Alliance.Membership.NewMembersEnabled = _input.NewMembersEnabled;
				// If the academy is off while the chat shows the entire-alliance room tab, the
				// chat moves to the true-alliance room tab.
				if (!userCtx.Alliance.Academy.AcademyEnabled && AppModel.Chat.ActiveRoomTabIndex == Chat.ChatManager.RoomTabType.EntireAllianceRoom)
				{
					AppModel.Chat.ActiveRoomTabIndex = Chat.ChatManager.RoomTabType.TrueAllianceRoom;
				}

				// Queues one change event after all the edits, rather than one per field.
				userCtx.Alliance.OnChanged.Enqueue();
			}
		}
	}
}
