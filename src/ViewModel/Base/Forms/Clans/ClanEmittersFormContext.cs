/*
 * Lists the towers and the wonder held by one alliance, chosen by State.AllianceId. Each time the
 * form is enabled, it empties both collections and sends AllianceVisitCmd. IsLoading is raised
 * when the command starts and cleared in its finish callback. On success, Emitters gets one item
 * per occupied tower id, and Wonders gets at most one item, for the occupied wonder.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Common;
using Assets.ViewModel.Base.Forms.Emitters;
using Assets.ViewModel.Base.Forms.Wonder;

namespace Assets.ViewModel.Base.Forms.Clans
{
	[DependsOnModel(typeof(AllianceNoteManager), typeof(LocationNoteManager))]
	public class ClanEmittersFormContext : FormContext<ClanEmittersFormContext.State>
	{
		public readonly Collection<WonderEmittersListItemContext> Wonders = new Collection<WonderEmittersListItemContext>();
		public readonly Collection<SmallEmittersListItemContext> Emitters = new Collection<SmallEmittersListItemContext>();
		public readonly BoolProperty IsLoading = new BoolProperty();

		protected override void Initialize(Model.Base.Gameplay.UserReadContext user)
		{
			CanGoBack.Set(true);
		}

		protected override void OnEnabled()
		{
			// Clearing first keeps the items from an earlier visit off screen while the new
			// request loads.
			Wonders.Set(new Collection<WonderEmittersListItemContext>());
			Emitters.Set(new Collection<SmallEmittersListItemContext>());

			new AllianceVisitCmd(CurrentState.AllianceId).IfStarting(cmd =>
			{
				IsLoading.Set(true);
			})
			.IfOk(cmd =>
			{
				var visitCmd = (AllianceVisitCmd)cmd;

				foreach (var towerId in visitCmd.Dto.GameData.TowerData.OccupiedTowerIds.ToList())
				{
					var context = new SmallEmittersListItemContext();
					context.Set(towerId);
					Emitters.Add(context);
				}

				// A null OccupiedWonderId means no wonder is held, and a wonder whose note is not
				// found locally is skipped as well.
				if (visitCmd.Dto.GameData.OccupiedWonderId != null)
				{
					var wonderNote = AppModel.LocationNotes.GetWonderById(visitCmd.Dto.GameData.OccupiedWonderId.Value);
					if (wonderNote != null)
					{
						var wonderContext = new WonderEmittersListItemContext();
						wonderContext.Set(wonderNote);
						Wonders.Add(wonderContext);
					}
				}
			})
			.IfFinished( cmd => {
				IsLoading.Set( false );
			} )
			.Execute();
		}

		public class State
		{
			public long AllianceId;
		}
	}
}
