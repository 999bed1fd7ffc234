/*
 * Holds what shop purchase commands share: the serialized Input and Output shapes, the Shop
 * analytics category, a helper that schedules a local notification when a build or research
 * finishes, and the consistency checks Validate runs on the object being bought. ValidateType
 * requires the object to carry exactly the info blocks its type defines, and ValidateInfos checks
 * troop counts; both are public, so other code can call them. Subclasses extend Validate and do
 * the actual charging.
 */
namespace Assets.Model.Base.Gameplay.Shop.Commands
{
	using System;
	using Base.Common.Analytics;
	using Base.Common.Errors;
	using Base.Common.Misc;
	using Base.Gameplay.Common;
	using Base.Gameplay.Common.SceneObjects;
	using Base.Gameplay.Common.SceneObjects.Info;
	using Base.Gameplay.Items.Data;
	using Base.Gameplay.Troops;
	using Base.Network.GameServer;
	using Json;

	public abstract class BuyCmd : UserEditCmd<BuyCmd.Input, BuyCmd.Output>
	{
		public class Input
		{
			[Json("o")]
			public SceneObject SceneObject;

			[Json("p")]
			public Resources ObjectPrice;

			[Json(".m")]
			public Resources MissingResources;

			[Json(".i")]
			public bool IsInstantBuy;
		}

		public class Output
		{
			[Json("i")]
			public long Id;

			[Json("p")]
			public Resources Price;

			[Json("c")]
			public int ConstructionBlockPrice;

			[Json("t")]
			public DateTime? Time;

			[Json("f")]
			public DateTime? FinishTime;
		}

		protected BuyCmd()
		{
			EventCategory = EventCategory.Shop;
		}

		/// <summary>
		/// Does nothing when there is no finish time or no object. Buildings are keyed by output.Id
		/// cast to int; research is keyed by type and next level only.
		/// </summary>
		protected static void ScheduleFinishNotification(BuyCmd.Input input, BuyCmd.Output output, bool isBuilding)
		{
			if (output == null || !output.FinishTime.HasValue || input == null || input.SceneObject == null)
			{
				return;
			}

			if (isBuilding)
			{
				AppModel.LocalNotifications.ScheduleBuilding((int)output.Id, input.SceneObject.TypeId, input.SceneObject.NextLevel, output.FinishTime.Value);
			}
			else
			{
				AppModel.LocalNotifications.ScheduleResearch(input.SceneObject.TypeId, input.SceneObject.NextLevel, output.FinishTime.Value);
			}
		}

		protected override void Validate(UserReadContext user, Input input)
		{
			SceneObject so = input.SceneObject;
			ValidateObject(so);

			if (so.GraphicsInfo != null && so.GraphicsInfo.IsHidden)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectsDataMismatch, "Invalid object data");
			}
			if (so.Type.SaleableInfo == null)
			{
				throw new ClientLogicException(ErrorCode.Shop_ObjectCannotBeBought, "Object cannot be bought");
			}
			// A new object (negative Id) may arrive above level 0 only if its type is a
			// technology; any other new object with a level is rejected.
			if (so.Id < 0 && so.ConstructionInfo != null && so.ConstructionInfo.Level > 0 && so.Type.TechnologyInfo == null)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectsDataMismatch, "Invalid object data");
			}
			// A building that can break must not be bought while it is broken.
			if (so.Type.IsBuilding && so.Type.BuildingInfo.CanBeBroken && so.BuildingInfo.Broken)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectsDataMismatch, "Invalid object data");
			}
		}

		private static void ValidateObject(SceneObject so)
		{
			ValidateType(so);
			ValidateInfos(so);
		}

		public static void ValidateType(SceneObject so)
		{
			var sot = so.Type;
			if (sot == null)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectTypeMismatch, "Type not founde");
			}

			ValidateTypeInfo(sot.BuildingInfo, so.BuildingInfo, "building");
			ValidateTypeInfo(sot.TroopsInfo, so.TroopsInfo, "troops");
			ValidateTypeInfo(sot.TechnologyInfo, so.TechnologyInfo, "technology");
			ValidateTypeInfo(sot.DrawingInfo, so.DrawingInfo, "drawing");
			ValidateTypeInfo(sot.HeroSkillInfo, so.HeroSkillInfo, "hero skill");
		}

		/// <summary>
		/// Rejects a mismatch in either direction: info the type defines but the object lacks, or
		/// info the object carries that its type does not define. When both are null, the pair
		/// passes.
		/// </summary>
		private static void ValidateTypeInfo(object typeInfo, object objInfo, string infoName)
		{
			if (typeInfo != null && objInfo == null)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectTypeMismatch, "The object (" + infoName + ") contains no object information");
			}
			if (typeInfo == null && objInfo != null)
			{
				throw new ClientLogicException(ErrorCode.Generic_ObjectTypeMismatch, "The object (not a " + infoName + ") contains redundant object information");
			}
		}

		public static void ValidateInfos(SceneObject so)
		{
			ValidateInfo(so.TroopsInfo);
		}

		private static void ValidateInfo(TroopsObjInfo troopsInfo)
		{
			if (troopsInfo == null)
			{
				return;
			}
			// A troops order must ask for at least one unit, so zero or negative counts are
			// rejected; objects without troops info skip this check.
			if (troopsInfo.Count <= 0)
			{
				throw new ClientLogicException(ErrorCode.Generic_TroopsWrongCount, "Object troops information contains invalid count value");
			}
		}
	}
}
