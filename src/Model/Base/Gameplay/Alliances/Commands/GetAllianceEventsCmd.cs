/*
 * Loads a page of alliance events through an inner server command. Before reporting success, it
 * fetches notes for any alliances named in those events that are not yet cached. The wrapper holds
 * the request input, the inner command makes the call, and OnEventsReceived decides whether a
 * second request is needed. OnOk is raised once, either at once or after the notes arrive, and a
 * failure in either call ends in OnError with that call's fault data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class GetAllianceEventsCmd : WrapperCmd<GetAllianceEventsCmd.Output>
	{
		private readonly GetAllianceEventsCmd.Input _input;

		/// <summary>
		/// Only builds the input; nothing is sent until Execute runs.
		/// </summary>
		public GetAllianceEventsCmd(AllianceEventsOrder order, int count, EventsPosition position = null, EventsFilter filter = null) : base("GetAllianceEvents")
		{
			this._input = new GetAllianceEventsCmd.Input
			{
				Order = order,
				Count = count,
				Position = position,
				Filter = filter
			};
		}

		public override void Execute()
		{
			base.Notifier.OnStarting();
			new GetAllianceEventsCmd.RealGetAllianceEventsCmd(this._input).SwitchNotifierToSyncMode().IfOk(new Action<IGameCmd>(this.OnEventsReceived)).IfError(delegate(IGameCmd cmd)
			{
				this.OnError(cmd.Response.FaultDto);
			}).Execute();
		}

		private void OnEventsReceived(IGameCmd cmd)
		{
			GetAllianceEventsCmd.Output dto = ((GetAllianceEventsCmd.RealGetAllianceEventsCmd)cmd).Response.Dto;
			// A set, so an alliance named in several events, or on both sides of one event, is
			// requested once. For example, events (5,7) and (7,9) with only 9 cached ask for 5 and
			// 7.
			HashSet<long> missingAllianceIds = new HashSet<long>();
			using (List<AllianceEvent>.Enumerator enumerator = dto.Events.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					AllianceEvent allianceEvent = enumerator.Current;
					if (!AppModel.AllianceNotes.Contains(allianceEvent.FirstAllianceId))
					{
						missingAllianceIds.Add(allianceEvent.FirstAllianceId);
					}
					if (!AppModel.AllianceNotes.Contains(allianceEvent.SecondAllianceId))
					{
						missingAllianceIds.Add(allianceEvent.SecondAllianceId);
					}
				}
			}
			// The notes request takes over reporting success, and the return stops OnOk from also
			// being called directly below.
			if (missingAllianceIds.Count > 0)
			{
				new AllianceGetNotesCmd(missingAllianceIds.ToList<long>()).SwitchNotifierToSyncMode().IfOk(delegate(IGameCmd c)
				{
					this.OnOk();
				}).IfError(delegate(IGameCmd c)
				{
					this.OnError(c.Response.FaultDto);
				}).Execute();
				return;
			}
			this.OnOk();
		}

		public class Input
		{
			[JsonAttribute("o")]
			public AllianceEventsOrder Order;

			[JsonAttribute("f")]
			public EventsFilter Filter;

			[JsonAttribute("p")]
			public EventsPosition Position;

			[JsonAttribute("c")]
			public int Count;
		}

		public class Output
		{
			[JsonAttribute("e")]
			public List<AllianceEvent> Events;

			[JsonAttribute("p")]
			public EventsPosition PositionForward;

			[JsonAttribute("b")]
			public EventsPosition PositionBackward;

			[JsonAttribute("m")]
			public bool ContainsMoreItems;

			[JsonAttribute("n")]
			public bool? NotInitialized;
		}

		/// <summary>
		/// Private inner call. Its OnOk is empty because the wrapper handles the response in
		/// OnEventsReceived.
		/// </summary>
		private class RealGetAllianceEventsCmd : GameCmd<GetAllianceEventsCmd.Input, GetAllianceEventsCmd.Output>
		{
			public RealGetAllianceEventsCmd(GetAllianceEventsCmd.Input input)
			{
				this.Init("GetAllianceEvents", input);
			}

			protected override void OnOk(GetAllianceEventsCmd.Output result)
			{
			}
		}
	}
}
