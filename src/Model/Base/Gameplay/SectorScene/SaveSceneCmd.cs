/*
 * Holds a user's sector data and the command that saves an edited scene into it. SaveSceneCmd
 * packs a Scene and the ids of deleted objects. Its Edit step passes them to the user's sector,
 * then adds the compensation resources. Scene.Update and Sector.Update merge incoming state into
 * the current objects through UpdatableUtils, and their CalcHash methods fold that state into one
 * int. Sector.GetNextEvent scans the scene for a building whose construction has finished and
 * produces a normalization event for it. The remaining classes are serialized data for sector
 * extensions, slot extensions and sector skins.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.SectorScene
{
	class SaveSceneCmd : UserEditCmd<SaveSceneCmd.Input, Resources>
	{
		public SaveSceneCmd(Scene scene, System.Collections.Generic.List<long> deletedObjectIds)
		{
			EventCategory = EventCategory.Buildings;

			// Registers the command under the name "SaveScene" with its input; IsWarcamp is not
			// set here and stays false.
			Init("SaveScene", new Input
			{
				Scene = scene,
				DeletedObjectIds = deletedObjectIds
			});
		}

		protected override void Edit(UserEditContext user, Input input, Resources compensation)
		{
			// The sector is updated before the compensation resources are added to the user.
			user.Sector.UpdateSector(input.Scene, input.DeletedObjectIds);
			user.Resources.Add(compensation);
		}

		public class Input
		{
			/// <summary>
			/// Each field is serialized under the short key given in its Json attribute.
			/// </summary>
			[Json("s")]
			public Scene Scene;
			[Json("d")]
			public System.Collections.Generic.List<long> DeletedObjectIds;
			[Json("w")]
			public bool IsWarcamp;
		}
	}
	
	public class Scene : IUpdatable<Scene>
	{
		[Json("o")]
		public System.Collections.Generic.List<SceneObject> SceneObjects;
		
		public void Update(UserEditContext user, Scene other)
		{
		    // An object matches an incoming one when their Ids are equal; an object with Id -1
		    // also matches one with the same TypeId at the same X and Y. Matched objects are
		    // merged, and objects found on only one side trigger the sector's OnObjectAdded or
		    // OnObjectRemoved callback.
		    UpdatableUtils.Update(user, ref SceneObjects, other.SceneObjects, (t, o) => 
                t.Id == o.Id || (t.Id == -1 && t.TypeId == o.TypeId
                && t.GraphicsInfo.X == o.GraphicsInfo.X && t.GraphicsInfo.Y == o.GraphicsInfo.Y), 
                (u, o) => u.Sector.OnObjectAdded(o), (u, o) => u.Sector.OnObjectRemoved(o));
		}

		public int CalcHash()
		{
		    return UpdatableUtils.CalcHash(SceneObjects, o => o.CalcHash());
		}
	}	
	
	public class Sector : Normalization.INormalizable, IUpdatable<Sector>
	{
		[Json("i")]
		public string Name;
		[Json("a")]
		public string Avatar = "1";

		[Json("s")]
		public Scene SectorScene;
		[Json("f")]
		public System.Collections.Generic.List<long> BuildingRepairedByUserIds;
		[Json("o")]
		public System.Collections.Generic.List<long> BuildingRepairedForUserIds;
		[Json("r")]
		public System.Collections.Generic.List<long> BuildingsDeletedByUserTypeIds;
		[Json("c")]
		public long LastResourceBuildingClickId;
		[Json("t")]
		public System.Collections.Generic.List<TroopsKindId> TroopsKindIdsNotAutoHide;

		public void Update(UserEditContext user, Sector sector)
		{
            // Name and Avatar are updated in separate statements so both always run; combining
            // them with || would skip the avatar update whenever the name changed.
            var nameChanged = UpdatableUtils.Update(ref Name, sector.Name);
		    var avatarChanged = UpdatableUtils.Update(ref Avatar, sector.Avatar);

		    if (nameChanged || avatarChanged)
		    {
		        // Runs only when a value changed, and passes the already-updated Name and Avatar.
		        AppModel.UserNotes.Update(user.Id, Name, Avatar);
                user.Sector.OnUserInfoChanged.Enqueue();
            }

		    SectorScene.Update(user, sector.SectorScene);
			// These lists are replaced by reference rather than merged.
			BuildingRepairedByUserIds = sector.BuildingRepairedByUserIds;
			BuildingRepairedForUserIds = sector.BuildingRepairedForUserIds;
			BuildingsDeletedByUserTypeIds = sector.BuildingsDeletedByUserTypeIds;
			LastResourceBuildingClickId = sector.LastResourceBuildingClickId;
		}

		public int CalcHash()
		{
			// Multiply-by-397 and XOR over Name, the click id, the scene hash and three lists; a
			// null member adds 0, and unchecked lets the products wrap instead of throwing.
			unchecked
			{
				int result = (Name != null ? Name.GetHashCode() : 0);
				result = (result * 397) ^ LastResourceBuildingClickId.GetHashCode();
				result = (result * 397) ^ (SectorScene != null ? SectorScene.CalcHash() : 0);
				result = (result * 397) ^ (BuildingRepairedByUserIds != null ? UpdatableUtils.CalcHash(BuildingRepairedByUserIds) : 0);
				result = (result * 397) ^ (BuildingRepairedForUserIds != null ? UpdatableUtils.CalcHash(BuildingRepairedForUserIds) : 0);
				result = (result * 397) ^ (BuildingsDeletedByUserTypeIds != null ? UpdatableUtils.CalcHash(BuildingsDeletedByUserTypeIds) : 0);
				return result;
			}
		}

		public Normalization.INEvent GetNextEvent(UserEditContext user, System.DateTime time)
		{
			// Time is passed by ref, so it comes back holding the chosen building's finish time,
			// which becomes the event time.
			var finishedBuilding = GetNextFinishedBuilding(ref time);
			// Null means no building is due by the given time.
			return finishedBuilding == null ? null : new Normalization.NEventBuildingFinished(finishedBuilding, time);
		}

	    /// <summary>
	    /// Returns the due building with the earliest finish time, and lowers time to that finish.
	    /// Example: time 12:00 and finishes 11:00, 10:00, 10:30 picks 11:00 (time becomes 11:00),
	    /// then 10:00 (time 10:00), and skips 10:30. On equal finish times the later object in the
	    /// list wins.
	    /// </summary>
	    private SceneObject GetNextFinishedBuilding(ref System.DateTime time)
	    {
	        SceneObject result = null;
	        foreach (var building in SectorScene.SceneObjects)
	        {
	            // Objects without BuildingInfo are not buildings and are ignored.
	            if (building.BuildingInfo == null)
	                continue;
	            var constructionFinishTime = building.ConstructionInfo.ConstructionFinishTime;
	            if (constructionFinishTime == null || (constructionFinishTime != null && constructionFinishTime.Value > time))
	                continue;
	            result = building;
                time = constructionFinishTime.Value;
	        }
	        return result;
	    }
	}

	public class SectorExtension
	{
		[Json("x")]
		public int SideLength;
		[Json("p")]
		public Resources Price;
	    [Json("f")]
		public int RequiredFriends;

		public SectorExtension()
		{
		}

		public SectorExtension(int sideLength, Resources price, int requiredFriends)
		{
			SideLength = sideLength;
			Price = price;
            RequiredFriends = requiredFriends;
		}

		public bool Equals(SectorExtension other)
		{
            if (ReferenceEquals(null, other))
			{
                return false;
            }
            if (ReferenceEquals(this, other))
			{
                return true;
            }
            // Equal when side length, price and required friend count all match.
            return SideLength == other.SideLength && Price.Equals(other.Price) && RequiredFriends.Equals(other.RequiredFriends);
		}
	}

	public class SectorSlotExtension
	{
		[Json("s")]
		public System.Collections.Generic.List<int> SlotIds;
        [Json("f")]
		public bool IsForFriends;

		public SectorSlotExtension(System.Collections.Generic.List<int> slotIds)
		{
			SlotIds = slotIds;
		}

		public SectorSlotExtension(System.Collections.Generic.List<int> slotIds, bool isForFriends)
		{
			SlotIds = slotIds;
			IsForFriends = isForFriends;
		}

		public bool Equals(SectorSlotExtension other)
		{
            if (ReferenceEquals(null, other))
			{
                return false;
            }
            if (ReferenceEquals(this, other))
			{
                return true;
            }

			// Only SlotIds are compared; IsForFriends plays no part in equality.
			return SlotsAreSame(other.SlotIds);
		}

		private bool SlotsAreSame(System.Collections.Generic.IList<int> slotIds)
		{
			// Order does not matter, so [1,2] equals [2,1]; it needs equal counts and every id of
			// the other list present in this one.
			return (slotIds.Count == SlotIds.Count && System.Linq.Enumerable.All(slotIds, SlotIds.Contains));
		}
	}

    public class SectorSkinType
    {
        /// <summary>
        /// Id value reserved as the default skin id.
        /// </summary>
        public const int DefaultId = -1;

        [Json("i")]
        public int Id;

        [Json("n")]
        public string Name;

        [Json("m")]
        public Assets.Model.Base.Common.Localization.LocalizedText NameLocalized;

        [Json("o")]
        public int Order;

        [Json("p")]
        public Resources Price;

        /// <summary>
        /// Nullable, so a skin may carry no defence bonus or intelligence points.
        /// </summary>
        [Json("d")]
        public int? DefenceBonusPoints;
        [Json("di")]
        public int? DefenceIntelligencePoints;

        [Json("us")]
        public string UrlShop;

        [Json("um")]
        public string UrlMap;

        [Json("ox")]
        public int OffsetX;

        [Json("oy")]
        public int OffsetY;

        [Json("sx")]
        public int SizeX;

        [Json("sy")]
        public int SizeY;

        [Json("rl")]
        public int RequiredLevel;

        [Json("lc")]
        public int LimitCount;

        [Json("tm")]
        public bool IsTemporary;

        [Json("de")]
        public System.DateTime DateExpires;

        [Json("s")]
        public SectorSkinTypeStatuses Status;

        [Json("pt")]
        public string Description;

        [Json("t")]
        public Assets.Model.Base.Common.Localization.LocalizedText DescriptionLocalized;
    }
}
