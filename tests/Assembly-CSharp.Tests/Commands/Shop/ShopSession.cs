using System;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;
using Assets.Model.Base.Gameplay.Static;
using Newtonsoft.Json.Linq;

namespace Assembly_CSharp.Tests.Commands.Shop
{
    /// <summary>
    /// What the shop command tests set up on the signed-in session: the static data's types that
    /// the stand-in server's data leaves out (added once a run of the program: a new run loads
    /// the cached static data again), the user's balance, and the value a command sent.
    /// </summary>
    internal static class ShopSession
    {
        /// <summary>
        /// Adds the types that the static data lacks and caches it again, on the main thread.
        /// </summary>
        public static void EnsureTypes(params SceneObjectType[] types)
        {
            SignedInSession.Run(() =>
            {
                var missing = types.Where(t => StaticData.GetObjectType(t.Id) == null).ToList();
                if (missing.Count > 0)
                {
                    StaticData.Current.SceneObjectTypes.AddRange(missing);
                    StaticData.Current = StaticData.Current;
                }
            });
        }

        /// <summary>
        /// Sets what the test needs in the static data and caches it again, on the main thread.
        /// </summary>
        public static void EditStaticData(Action<StaticData> edit)
        {
            SignedInSession.EditStatic(edit);
        }

        /// <summary>
        /// A 2x2 building type (id 8800 to 8899) on sale in the static data: level 1 for 100 money, level 2 for 200,
        /// a minute each, with the given storage limit and repair time at every level.
        /// </summary>
        public static SceneObjectType BuildingType(int id, Resources storageLimit = null)
        {
            var type = new SceneObjectType
            {
                Id = id,
                GraphicsInfo = new GraphicsTypeInfo { SizeX = 2, SizeY = 2 },
                BuildingInfo = new BuildingTypeInfo
                {
                    CanBeBroken = true,
                    CanRepair = true,
                    LevelInfos = new[] { new BuildingLevelInfo { StorageLimit = storageLimit, RepairSeconds = 600 }, new BuildingLevelInfo { StorageLimit = storageLimit, RepairSeconds = 600 } }
                },
                SaleableInfo = new SaleableTypeInfo
                {
                    LevelInfos = new[] { new SaleableLevelInfo { Price = Resources.FromMoney(100), ConstructionSeconds = 60 }, new SaleableLevelInfo { Price = Resources.FromMoney(200), ConstructionSeconds = 60 } }
                }
            };
            EnsureTypes(type);
            return SignedInSession.Run(() => StaticData.GetObjectType(id));
        }

        /// <summary>
        /// Puts a built building of the type in the sector, at the place given; returns it.
        /// </summary>
        public static SceneObject PlaceBuilding(SceneObjectType type, long id, int x, int level = 1, bool broken = false)
        {
            var building = new SceneObject
            {
                Id = id,
                Type = type,
                GraphicsInfo = new GraphicsObjInfo { X = x, Y = 90 },
                BuildingInfo = new BuildingObjInfo { Broken = broken },
                ConstructionInfo = new ConstructionObjInfo { Level = level }
            };
            Edit(user => user.Sector.PlaceObject(building));
            return building;
        }

        /// <summary>
        /// Takes the buildings of the test types (ids 8800 to 8899) out of the sector again.
        /// </summary>
        public static void RemoveTestBuildings()
        {
            Edit(user =>
            {
                foreach (var building in user.Sector.Buildings.FindAll(b => b.TypeId >= 8800 && b.TypeId < 8900))
                {
                    building.ConstructionInfo.ConstructionStartTime = null;
                    building.ConstructionInfo.ConstructionFinishTime = null;
                    user.Sector.RemoveSceneObject(building);
                }
                user.Workers.Update();
            });
        }

        public static void SetResources(Resources resources)
        {
            Edit(user => user.Resources.Set(resources));
        }

        public static Resources GetResources()
        {
            return SignedInSession.Run(() => Read(user => user.Resources.Raw.Clone()));
        }

        /// <summary>
        /// Reads the user; on the main thread only (in a Run or a StepUntil condition).
        /// </summary>
        public static T Read<T>(Func<UserReadContext, T> read)
        {
            using (var user = AppModel.ReadUser())
            {
                return read(user);
            }
        }

        /// <summary>
        /// Edits the user on the main thread.
        /// </summary>
        public static void Edit(Action<UserEditContext> edit)
        {
            SignedInSession.EditUser(edit);
        }

        /// <summary>
        /// The value ("o") of the last call of the method, as the server read it.
        /// </summary>
        public static JToken Sent(string method)
        {
            var call = SignedInSession.LastCall(method);
            return call == null ? null : JObject.Parse(call.Body)["o"];
        }
    }
}
