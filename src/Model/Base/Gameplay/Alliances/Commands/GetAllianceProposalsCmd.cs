/*
 * Runs an alliance proposal search as a wrapper command. Execute sends the real server request,
 * reads the returned items, and collects the alliance IDs that AppModel.AllianceNotes does not yet
 * hold. When there are such IDs, it loads their notes with GetNotesCmd before reporting success. A
 * failure in either request is passed to OnError with the server fault. The Input that Execute
 * sends is built by whichever constructor was used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class GetAllianceProposalsCmd : WrapperCmd<GetAllianceProposalsCmd.Output>
	{
		private readonly Input _input;
		/// <summary>
		/// Request body. Each constructor fills only some of these fields and leaves the others at
		/// zero; for example, the position constructor sends AllianceId 0 and AllianceRating 0.
		/// </summary>
		public class Input {
			[JsonAttribute("a")]
			public long AllianceId;
			[JsonAttribute("x")]
			public double AllianceRating;
			[JsonAttribute("l")]
			public long RatingMin;
			[JsonAttribute("h")]
			public long RatingMax;
			[JsonAttribute("c")]
			public int Count;
		}

		public class Output {
			[JsonAttribute("i")]
			public List<AllianceEventProposalSearchItem> Items;
			[JsonAttribute("l")]
			public long MinValue;
			[JsonAttribute("h")]
			public long MaxValue;
			[JsonAttribute("f")]
			public bool ContainsMoreForward;
			[JsonAttribute("b")]
			public bool ContainsMoreBack;
		}

		public class AllianceEventProposalSearchItem
		{
			[JsonAttribute("i")]
			public long AllianceId;
			[JsonAttribute("p")]
			public KnownAllianceProposal Proposal;
			[JsonAttribute("k")]
			public long SearchKey;
		}

		/// <summary>
		/// Supplies the server method name to the wrapper base. Every public constructor chains
		/// here through this() before it builds _input.
		/// </summary>
		protected GetAllianceProposalsCmd() : base("Alliance.GetProposalSearchItems") {}

		/// <summary>
		/// Puts the position into exactly one bound and sets the other to 0. For example, position
		/// 500 with isMinPos true gives RatingMin 500 and RatingMax 0; with isMinPos false it gives
		/// RatingMax 500 and RatingMin 0.
		/// </summary>
		public GetAllianceProposalsCmd(long position, bool isMinPos, int count) : this()
		{
			_input = new Input() {
				RatingMax = isMinPos ? 0 : position,
				RatingMin = isMinPos ? position : 0,
				Count = count
			};
		}

		public GetAllianceProposalsCmd(long allianceId, double allianceRating, int count) : this()
		{
			_input = new Input() {
				AllianceId = allianceId,
				AllianceRating = allianceRating,
				Count = count
			};
		}

		/// <summary>
		/// Sends both bounds as 0, with only the count set.
		/// </summary>
		public GetAllianceProposalsCmd(int count) : this()
		{
			_input = new Input()
			{
				RatingMin = 0,
				RatingMax = 0,
				Count = count
			};
		}

		/// <summary>
		/// Makes the actual server call under the same method name. Its response DTO is read by the
		/// IfOk callback in Execute, not by its own OnOk.
		/// </summary>
		class RealGetAllianceProposalsCmd : GameCmd<Input, Output>
		{
			public RealGetAllianceProposalsCmd(Input input)
			{
				Init("Alliance.GetProposalSearchItems", input);
			}

			protected override void OnOk(Output result)
			{
			}
		}

		public override void Execute()
		{
			// Signals the start on the wrapper's notifier before the request goes out. Completion
			// is reported later through OnOk or OnError, from inside the callbacks.
			Notifier.OnStarting();

			new RealGetAllianceProposalsCmd(_input).SwitchNotifierToSyncMode().IfOk(cmd => {
				var result = ((RealGetAllianceProposalsCmd)cmd).Response.Dto;

				// Keeps only the alliance IDs that have no cached note, so notes that are already
				// known are not fetched again.
				var unknownAlliances = result.Items.Where(p => !AppModel.AllianceNotes.Contains(p.AllianceId)).Select(p => p.AllianceId).ToList();

				// load missing alliance info
				if (unknownAlliances.Count > 0)
				{
					// One empty list fills both the first and the third ID arguments, so
					// unknownAlliances is the only list that carries IDs.
					var emptyIds = new List<long>();
					new GetNotesCmd(emptyIds, unknownAlliances, emptyIds, false, true, false).SwitchNotifierToSyncMode().IfOk(c => {
						OnOk();
					}).IfError(c => {
						OnError(c.Response.FaultDto);
					}).Execute();
				}
				else
				{
					OnOk();
				}
			}).IfError(cmd => {
				OnError(cmd.Response.FaultDto);
			}).Execute();
		}
	}
}
