using System;
using System.Globalization;
using System.Reflection;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Localization;
using Json;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// What the user does around a form: a building put in the sector, a button of a view
    /// pressed, and the call that a press sent.
    /// </summary>
    internal static class FormSteps
    {
        /// <summary>
        /// The culture that the program's localizer gets at its start, which the test thread's
        /// localizer lacks; forms that print local times need it.
        /// </summary>
        public static void WithCulture()
        {
            SignedInSession.Run(() =>
            {
                var localizer = Localizer.Instance as NguiLocalizerWrapper;
                if (localizer != null && localizer.CurrentCulture == null)
                {
                    localizer.CurrentCulture = CultureInfo.GetCultureInfo("en");
                }
            });
        }

        /// <summary>
        /// The building type in the static data, as a new static data would bring it.
        /// </summary>
        public static void BuildingType(int typeId, string name)
        {
            SignedInSession.Run(() =>
            {
                var data = StaticData.Current;
                if (!data.SceneObjectTypes.Exists(t => t.Id == typeId))
                {
                    data.SceneObjectTypes.Add(("{\"i\":" + typeId + ",\"n\":{\"c\":\"" + name + "\"},\"bi\":{\"g\":4,\"lc\":[{},{},{}]},\"si\":{\"lc\":[{\"p\":{}},{\"p\":{}},{\"p\":{}}]}}").FromJsonStr<SceneObjectType>(false));
                    StaticData.Current = data;
                }
            });
        }

        /// <summary>
        /// Until the stand-in's static data carries them ("g": 0 and ".g": 1 in type 1's "ti"):
        /// the trooper in the infantry group, which the unit shop's first tab and the troop forms
        /// list, trained in the infantry queue. The data has group 22, the unit shop's number for
        /// the infantry before it was the infantry's value, and no queue.
        /// </summary>
        public static void TrooperInInfantry()
        {
            SignedInSession.EditStatic(data =>
            {
                var trooper = StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1).TroopsInfo;
                trooper.GroupId = TroopsGroupId.Infantry;
                trooper.TroopsQueueType = TroopsQueueTypeId.Infantry;
            });
        }

        /// <summary>
        /// The building, of that type and at that level, in the user's sector.
        /// </summary>
        public static SceneObject Build(int typeId, string name, int level)
        {
            BuildingType(typeId, name);
            return SignedInSession.Run(() =>
            {
                using (var user = AppModel.EditUser())
                {
                    var building = user.Sector.GetBuildingByType(typeId);
                    if (building == null)
                    {
                        building = ("{\"i\":" + (5000 + typeId) + ",\"t\":" + typeId + ",\"c\":{\"l\":" + level + "},\"bi\":{},\"gi\":{\"x\":1,\"y\":1}}").FromJsonStr<SceneObject>(false);
                        user.RawGameData.Sector.SectorScene.SceneObjects.Add(building);
                    }
                    return building;
                }
            });
        }

        /// <summary>
        /// The market's static data with the ids of the items it sells, where the static data
        /// has none.
        /// </summary>
        public static void MarketSells(params int[] itemIds)
        {
            SignedInSession.Run(() =>
            {
                var data = StaticData.Current;
                if (data.BlackMarketData == null)
                {
                    data.BlackMarketData = "{\"a\":[],\"i\":[],\".as\":[]}".FromJsonStr<Assets.Model.Base.Gameplay.Static.Data.StaticBlackMarketData>(false);
                }
                if (data.BlackMarketData.ResourcesPerGoldPrice == null)
                {
                    data.BlackMarketData.ResourcesPerGoldPrice = new System.Collections.Generic.Dictionary<Assets.Model.Base.Gameplay.Common.ResourceTypeId, double>
                    {
                        { Assets.Model.Base.Gameplay.Common.ResourceTypeId.Money, 100 }, { Assets.Model.Base.Gameplay.Common.ResourceTypeId.Uranium, 100 }, { Assets.Model.Base.Gameplay.Common.ResourceTypeId.Titanite, 100 }, { Assets.Model.Base.Gameplay.Common.ResourceTypeId.Silver, 100 }
                    };
                }
                if (data.SectorSkinTypes == null)
                {
                    data.SectorSkinTypes = new Assets.Model.Base.Gameplay.SectorScene.SectorSkinType[0];
                }
                if (data.ResurrectionData == null)
                {
                    data.ResurrectionData = new Assets.Model.Base.Gameplay.Static.Data.StaticResurrectionData();
                }
                data.BlackMarketData.ItemsForSale = itemIds;
                StaticData.Current = data;
            });
        }

        /// <summary>
        /// A button of a view: the context's handler that the button calls.
        /// </summary>
        public static Action Click(object context, string handler)
        {
            return () => context.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(context, null);
        }

        /// <summary>
        /// The call of the method that the action (a press of the program's, run on the main
        /// thread) sent to the servers.
        /// </summary>
        public static Servers.Call Sent(string method, Action action)
        {
            var before = SignedInSession.LastCall(method);
            SignedInSession.Run(action);
            SignedInSession.StepUntil(() =>
            {
                var call = SignedInSession.LastCall(method);
                return call != null && call != before;
            }, method + " to be sent");
            return SignedInSession.LastCall(method);
        }
    }
}
