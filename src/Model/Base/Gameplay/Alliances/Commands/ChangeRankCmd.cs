/*
 * Changes an alliance member's rank and, on success, mirrors the change locally in the member
 * list, the target's cached user note and the acting user's own rank when leadership is handed
 * over. One members-changed notification is queued after all edits.
 */
using System;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class ChangeRankCmd : AllianceCmd<ChangeRankCmd.Input>
	{
		/// <summary>
		/// Kept so that OnOkPartial can read the target user and new rank after the call returns.
		/// </summary>
		private readonly ChangeRankCmd.Input _input;

		public ChangeRankCmd(long userId, AllianceMemberRankId rankId)
		{
			this._input = new ChangeRankCmd.Input
			{
				UserId = userId,
				RankId = rankId
			};
			this.Init("Alliance.ChangeRank", this._input);
		}

		protected override void OnOkPartial()
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				AllianceMember member = userEditContext.Alliance.CurrentMember;
				AllianceMember targetMember = userEditContext.Alliance.Membership.GetMember(this._input.UserId);
				// Making someone else leader demotes the current leader to Deputy, both in the
				// member entry and in the user's own rank field, so the alliance keeps a single
				// leader locally.
				if (member.RankId == AllianceMemberRankId.Leader && this._input.RankId == AllianceMemberRankId.Leader)
				{
					member.RankId = AllianceMemberRankId.Deputy;
					userEditContext.Alliance.UserRankId = new AllianceMemberRankId?(AllianceMemberRankId.Deputy);
				}
				AppModel.UserNotes[this._input.UserId].AllianceRankId = new AllianceMemberRankId?(this._input.RankId);
				targetMember.RankId = this._input.RankId;
				targetMember.RankSetDate = new DateTime?(AppModel.ServerTime.UtcNow);
				// Deputy and any higher rank (lower enum value) always gets antigen access. A
				// demotion leaves the existing flag as it was.
				if (this._input.RankId <= AllianceMemberRankId.Deputy)
				{
					targetMember.CanUseAntigen = true;
				}
				userEditContext.Alliance.Membership.MembersChanged.Enqueue();
			}
		}

		public class Input
		{
			[JsonAttribute("u")]
			public long UserId;

			[JsonAttribute("r")]
			public AllianceMemberRankId RankId;
		}
	}
}
