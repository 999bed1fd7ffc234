/*
 * Creates a new alliance for the user, paid in gold money. The price is fixed when the command is
 * built. Validate rejects a bad name, a low user level, an existing membership and short funds.
 * Edit then makes the user leader of the alliance id the server returns, charges the price and
 * runs the same steps as a full user refresh: caching the new alliance note, refreshing alliance
 * data and reporting the join to advertising.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class CreateAllianceCmd : UserEditCmd<CreateAllianceCmd.Input, CreateAllianceCmd.Output>
	{
		/// <summary>
		/// Computed once in the constructor, so the funds check in Validate and the charge in Edit
		/// use the same amount.
		/// </summary>
		private readonly Resources _price;

		public CreateAllianceCmd(string name, string shortName, string flag)
		{
			this._price = Resources.FromGoldMoney(StaticData.Current.AllianceData.AllianceCreationGoldMoneyPrice);
			base.EventCategory = EventCategory.Alliance;
			this.Init("CreateAlliance", new CreateAllianceCmd.Input
			{
				Name = name,
				ShortName = shortName,
				Flag = flag
			});
		}

		protected override void Validate(UserReadContext user, CreateAllianceCmd.Input input)
		{
			// Only the full name is checked here. After trimming it must be 1 to 20 characters: "
			// Wolves  " trims to 6 and passes, and a blank name trims to empty and fails. The
			// untrimmed name is what gets sent.
			string trimmedName = input.Name.Trim();
			if (string.IsNullOrEmpty(trimmedName) || trimmedName.Length > 20)
			{
				throw new ClientLogicException(ErrorCode.Alliance_InvalidName, "Invalid alliance name");
			}
			if (user.Experience.Level < StaticData.Current.AllianceData.MinimumOwnerLevel)
			{
				throw new ClientLogicException(ErrorCode.Generic_InsufficientUserLevel, "Insufficient user level to create alliance");
			}
			if (user.Alliance.UserAllianceId != null)
			{
				throw new ClientLogicException(ErrorCode.Alliance_UserAlreadyInAlliance, "User is already in alliance");
			}
			if (!user.Resources.IsEnough(this._price))
			{
				throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough gold money to create alliance");
			}
		}

		protected override void Edit(UserEditContext user, CreateAllianceCmd.Input input, CreateAllianceCmd.Output output)
		{
			user.Alliance.UserAllianceId = new long?(output.AllianceId);
			user.Alliance.UserRankId = new AllianceMemberRankId?(AllianceMemberRankId.Leader);
			user.Resources.Substract(this._price);
			// Calling the refresh method from Edit means a normal creation caches the note,
			// refreshes the alliance and reports to advertising exactly as a full user refresh
			// does.
			this.EditOnFullUserRefresh(user, input, output);
		}

		protected override void EditOnFullUserRefresh(UserEditContext user, CreateAllianceCmd.Input input, CreateAllianceCmd.Output output)
		{
			AppModel.AllianceNotes.Update(output.AllianceNote);
			user.Alliance.RefreshAlliance();
			AppModel.Advertising.ReportJoinOrCreateAlliance();
		}

		public class Input
		{
			[JsonAttribute("n")]
			public string Name;

			[JsonAttribute("s")]
			public string ShortName;

			[JsonAttribute("f")]
			public string Flag;
		}

		public class Output
		{
			[JsonAttribute("i")]
			public long AllianceId;

			[JsonAttribute("n")]
			public AllianceNote AllianceNote;
		}
	}
}
