/*
 * Starts a repair of a broken building. It checks that the given object is a building, confirms it
 * still exists and is broken, and sets its construction window locally. On the server's reply it
 * replaces that window with the server's start and finish times and queues construction-started
 * events. Undo clears the window and queues construction-finished. Every step looks the building
 * up again through the shared finder instead of keeping the reference, and each edit step ends by
 * updating workers and buying state.
 */
using System;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Json;


namespace Assets.Model.Base.Gameplay.Shop.Commands
{
	public class RepairBuildingCmd : UserEditCmd<RepairBuildingCmd.Input, RepairBuildingCmd.Output>
	{
		/// <summary>
		/// Set once in the constructor; each override resolves the building from it against the
		/// context it is handed.
		/// </summary>
		private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();

		public RepairBuildingCmd(SceneObject buildingRef)
		{
			EventCategory = EventCategory.Buildings;

			_soFinder.SetObject(buildingRef);

			using (var user = AppModel.ReadUser())
			{
				if (!buildingRef.IsBuilding)
				{
					throw new ArgumentException("!IsBuilding");
				}

				Init("RepairBuilding", new Input { BuildingId = buildingRef.Id });
			}
		}

		protected override void Validate(UserReadContext user, Input input)
		{
			var findedObject = _soFinder.GetCorrespondingObject(user);
			if (findedObject == null)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectNotFound, "Building not found");
			}

			// Both conditions must hold: the type must allow breaking and this instance must
			// currently be broken, otherwise the repair is refused.
			if (!findedObject.Type.BuildingInfo.CanBeBroken || !findedObject.BuildingInfo.Broken)
			{
				throw new ClientLogicException(ErrorCode.Sector_BuildingIsNotBroken, "Building is not broken");
			}
		}

		protected override void PreEdit(UserEditContext user, Input input)
		{
			var findedObject = _soFinder.GetCorrespondingObject(user);
			var now = AppModel.ServerTime.UtcNow;
			findedObject.ConstructionInfo.ConstructionStartTime = now;
			// Finish is now plus the repair time for the building's current level; with
			// RepairSeconds 90, a start at time T gives a finish at T plus 90 seconds.
			findedObject.ConstructionInfo.ConstructionFinishTime =
				now + TimeSpan.FromSeconds(findedObject.Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(findedObject.Level).RepairSeconds.Value);

			user.Workers.Update();
			user.Buying.Update(true, true, true);
		}

		protected override void Edit(UserEditContext user, Input input, Output output)
		{
			var findedObject = _soFinder.GetCorrespondingObject(user);
			// The server's times replace the ones PreEdit estimated from local server time.
			findedObject.ConstructionInfo.ConstructionStartTime = output.ConstructionStartTime;
			findedObject.ConstructionInfo.ConstructionFinishTime = output.ConstructionFinishTime;

			findedObject.ConstructionInfo.Constructable.OnConstructionStarted.Enqueue();

			user.Sector.OnBuildingStarted.Enqueue(findedObject);


			user.Workers.Update();
			user.Buying.Update(true, true, true);
		}

		protected override bool Undo(UserEditContext user, Input input)
		{
			var findedObject = _soFinder.GetCorrespondingObject(user);
			findedObject.ConstructionInfo.ConstructionStartTime = null;
			findedObject.ConstructionInfo.ConstructionFinishTime = null;
			findedObject.ConstructionInfo.Constructable.OnConstructionFinished.Enqueue();

			
			user.Workers.Update();
			user.Buying.Update(true, true, true);

			return false;
		}

		public class Input
		{
			[JsonAttribute("i")]
			public long BuildingId;
		}

		public class Output
		{
			[JsonAttribute("s")]
			public DateTime ConstructionStartTime;

			[JsonAttribute("f")]
			public DateTime ConstructionFinishTime;
		}
	}
}
