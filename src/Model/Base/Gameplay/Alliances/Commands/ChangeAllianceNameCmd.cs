/*
 * Pays for and requests a new alliance name. Validate checks membership, rank and price before
 * anything is sent, PreEdit takes the price from the user's resources before the server replies,
 * and Undo refunds that price.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class ChangeAllianceNameCmd : UserEditCmd<string, Void>
	{
		public ChangeAllianceNameCmd(string newAllianceName)
		{
			this.Init("Alliance.ChangeAllianceName", newAllianceName);
		}

		protected override void Validate(UserReadContext user, string input)
		{
			if (!user.Alliance.HasAlliance)
			{
				throw new ClientLogicException(ErrorCode.Alliance_UserIsNotAllianceMember, "User is not in alliance");
			}
			// Lower enum values are higher ranks here, so any rank above Deputy is rejected. A
			// null rank passes this check.
			AllianceMemberRankId? userRankId = user.Alliance.UserRankId;
			if (userRankId != null && userRankId.Value > AllianceMemberRankId.Deputy)
			{
				throw new ClientLogicException(ErrorCode.Alliance_LowMemberRank, "Too low rank to perform operation");
			}
			// A price missing from static data is treated as unaffordable and fails with the same
			// error as too few resources.
			if (StaticData.Current.ChangeAllianceNamePrice == null || !user.Resources.IsEnough(StaticData.Current.ChangeAllianceNamePrice))
			{
				throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources to change alliance name");
			}
		}

		protected override void PreEdit(UserEditContext user, string input)
		{
			// The charge and the refund in Undo both read the price from static data when they
			// run, so they match only while that static value stays the same.
			user.Resources.Substract(StaticData.Current.ChangeAllianceNamePrice);
		}

		protected override bool Undo(UserEditContext user, string input)
		{
			user.Resources.Add(StaticData.Current.ChangeAllianceNamePrice);
			return false;
		}
	}
}
