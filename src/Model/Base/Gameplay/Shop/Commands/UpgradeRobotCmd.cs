/*
 * Upgrades a fully levelled robot into a later robot type from the static upgrade list and charges
 * the price difference. Validate checks the robot and the target type and stores the robot, both
 * types and the price in fields. PreEdit, Edit and Undo read those fields, so they depend on
 * Validate having filled them. PreEdit swaps the type, restarts construction at level 0 and
 * deducts the price. Edit applies the server's robot and settles any price difference, and Undo
 * restores type and level, clears construction times and refunds the price.
 */
using System;
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Shop.Commands
{
	public class UpgradeRobotCmd : UserEditCmd<UpgradeRobotCmd.Input, UpgradeRobotCmd.Otuput>
	{
		private SceneObject _robot;
		private SceneObjectType _existingSot;
		private SceneObjectType _newSot;
		private Resources _price;
		private int _prevLevel;

		public UpgradeRobotCmd(SceneObject robot, int newRobotType)
		{
			EventCategory = EventCategory.Buildings;

			using (var user = AppModel.ReadUserOrUseCurrent())
			{
				Init("UpgradeRobot", new Input
				{
					UpgradingRobotId = robot.Id,
					NewRobotTypeId = newRobotType
				});
			}
		}

		protected override void Validate(UserReadContext user, Input input)
		{
			_robot = user.Sector.GetBuilding(input.UpgradingRobotId);
			if (_robot.GraphicsInfo != null && _robot.GraphicsInfo.IsHidden)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectsDataMismatch, "Invalid object data");
			}

			_existingSot = _robot.Type;
			_newSot = StaticData.GetObjectType(input.NewRobotTypeId);

			if (_existingSot.SaleableInfo == null)
			{
				throw new ClientLogicException(ErrorCode.Shop_ObjectCannotBeBought, "Object cannot be bought");
			}

			// Only a robot at its type's last level can be upgraded: Level must equal the number
			// of level entries, so with three entries the robot must be at level 3. Negative ids
			// are rejected too.
			if (_robot.Id < 0 || _robot.Level != _existingSot.SaleableInfo.LevelInfos.Length)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectsDataMismatch, "Invalid object data");
			}

			if (_existingSot.BuildingInfo != null)
			{
				if (_existingSot.BuildingInfo.CanBeBroken && _robot.BuildingInfo.Broken)
				{
					throw new ClientLogicException(ErrorCode.Generic_ObjectsDataMismatch, "Invalid object data");
				}
			}

			var robotsInUpgradeTree = StaticData.Current.RobotUpgradeList;
			if (robotsInUpgradeTree == null)
			{
				throw new ClientLogicException(ErrorCode.Generic_FunctionalityIsDisabled, "Functionality Is Disabled");
			}
			
			if (!robotsInUpgradeTree.Contains(_existingSot.Id) || !robotsInUpgradeTree.Contains(_newSot.Id))
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectsDataMismatch, "Invalid object data");
			}

			var existingSotInUpgradeTree = robotsInUpgradeTree.IndexOf(_existingSot.Id);
			var newSotInUpgradeTree = robotsInUpgradeTree.IndexOf(_newSot.Id);
			// The target must sit strictly after the current type in the list; an equal or earlier
			// position is refused.
			if (existingSotInUpgradeTree >= newSotInUpgradeTree)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectsDataMismatch, "Invalid object data");
			}

			var currentRobotPrice = user.Shop.GetPrice(_existingSot, (_robot.Level));
			var newRobotPrice = user.Shop.GetPrice(_newSot, 1);
			// The charge is the new type's level 1 price minus the current type's price at the
			// robot's level: 500 minus 300 gives 200.
			_price = newRobotPrice.Substract(currentRobotPrice);

			if (!user.Resources.IsEnough(_price))
			{
				throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enought resources");
			}

			var building = user.Sector.GetBuilding(_robot.Id);

			if (building == null)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectNotFound, "Object is not found");
			}
		}

		protected override void PreEdit(UserEditContext user, Input input)
		{
			// Kept so Undo can restore the level after it is reset to 0 below.
			_prevLevel = _robot.Level;
			_robot.Type = _newSot;
			_robot.ConstructionInfo.Level = 0;				
			int buildersCount = user.Sector.GetBuildings(_robot.Type.Id, 0).Count();

			user.ConstructionData.SetConstructionPeriod(_robot, user.Normalization.Time, buildersCount, false);

			user.Resources.Substract(_price);
		}

		protected override void Edit(UserEditContext user, Input input, Otuput output)
		{
			_robot.Update(user, output.UpgradedRobot);

			// If the server charged a different amount, the local charge minus the server's is
			// added back: 200 charged locally and 150 by the server returns 50.
			if (_price.NotEquals(output.Price))
			{
				user.Resources.Add(_price.Substract(output.Price));
			}
		}

		protected override bool Undo(UserEditContext user, Input input)
		{
			_robot.Type = _existingSot;
			_robot.ConstructionInfo.Level = _prevLevel;
			_robot.ConstructionInfo.ConstructionStartTime = null;
			_robot.ConstructionInfo.ConstructionFinishTime = null;
			user.Resources.Add(_price);

			return false;
		}

		public class Input
		{
			[JsonAttribute("o")]
			public long UpgradingRobotId;

			[JsonAttribute("l")]
			public int NewRobotTypeId;
		}

		public class Otuput
		{
			[JsonAttribute("o")]
			public SceneObject UpgradedRobot;

			[JsonAttribute("p")]
			public Resources Price;
		}
	}
}
