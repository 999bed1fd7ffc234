/*
 * Turns a client action record into UI navigation: opening a form, the map, the sector or a URL.
 * PerformClientAction reads the user inside a using block and switches on the action type. ArgInt,
 * ArgInt2 and ArgStr mean different things for each type. Desktop and "Mobile" variants of an
 * action usually share one case. A missing building or quest ends the action with nothing opened.
 * A tab number that is not a defined enum value falls back to a default tab.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.UserInteractions;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms;
using Assets.ViewModel.Base.Forms.BlackMarket;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.GlobalMission;
using Assets.ViewModel.Base.Forms.Quests;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.ViewModel.Base.Common.Navigation
{
    public static class NavigationHelper
    {
        /// <summary>
        /// Action types with no case here, and OpenGift, do nothing. Every case that needs the user
        /// reads it from the object obtained at the top of the method.
        /// </summary>
        public static void PerformClientAction(ClientAction clientAction)
        {
            // The user object is disposed when the switch ends, so every lookup through it must
            // happen inside this block.
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                switch (clientAction.Type)
                {
                    case ClientActionType.OpenBuilding:
                    case ClientActionType.MobileOpenBuilding:
                        // ArgInt is the building type to look up. Without it, nothing can be
                        // found, so the action is dropped.
                        if (!clientAction.ArgInt.HasValue)
                            break;
                        {
                            // Returns null when the sector has no building of that type. That case
                            // is handled just below and never reaches the form.
                            var building = user.Sector.GetBuildingByType(clientAction.ArgInt.Value);
                            if (building == null)
                            {
                                // Only type 138 pushes a notification when the building is
                                // missing. Any other missing type exits silently.
                                if (clientAction.ArgInt.Value == 138)
                                    AppModel.Notifications.Push("notification-radarMissing_message", NotificationGroupId.UpcomingQuests);

                                break;
                            }

                            // ArgInt2 is passed on unchanged as OpenBuilding's optional second
                            // argument and may be null.
                            AppViewModel.Forms.OpenBuilding(building, clientAction.ArgInt2);
                        }
                        break;

                    case ClientActionType.OpenQuest:
                    case ClientActionType.MobileOpenQuest:
                        if (clientAction.ArgInt.HasValue)
                        {
                            // ArgInt is the quest id. If the quest or its state cannot be found,
                            // no form opens.
                            var quest = user.Quests[clientAction.ArgInt.Value];
                            if (quest == null)
                                break;

                            var state = user.Quests.GetStateById(quest.Id);
                            if (state == null)
                                break;

                            AppViewModel.Forms.Open(FormType.QuestDetailsForm, new QuestDetailsContext.State(state, quest.Id));
                        }
                        break;

                    case ClientActionType.OpenUrl:
                        // ArgStr is handed straight to the analytics manager, with no check on it
                        // here.
                        AnalyticsManager.OpenUrl(clientAction.ArgStr);
                        break;

                    case ClientActionType.OpenBank:
                    case ClientActionType.MobileOpenBank:
                        AppViewModel.Forms.Open(FormType.BankFormTDR);
                        break;

                    case ClientActionType.OpenGift:
                        break;

                    case ClientActionType.OpenUnitShop:
                        // ArgInt2 is cast to a tab without validation and defaults to 0 when
                        // absent, so ArgInt2 = 2 opens (Tab)2. A null ArgInt leaves
                        // ScrollToSceneObjectTypeId null.
                        AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State
                            {
                                TabToOpen = (UnitShopContext.Tab)(clientAction.ArgInt2.HasValue ? clientAction.ArgInt2.Value : 0),
                                ScrollToSceneObjectTypeId = clientAction.ArgInt
                            });
                        break;

                    case ClientActionType.OpenBuildingShop:
                        AppViewModel.Forms.Open(FormType.BuildingShopForm);
                        break;

                    case ClientActionType.OpenGlobalMissionForm:
                        AppViewModel.Forms.Open(FormType.GlobalMissionForm);
                        break;

                    case ClientActionType.OpenAllianceForm:
                        // The desktop variant takes no tab argument. It shows Members for a player
                        // in an alliance and ClanSearch otherwise.
                        AppViewModel.Forms.Open(FormType.ClanForm, new ClanContext.State { TabToOpen = user.Alliance.HasAlliance ? ClanContext.Tab.Members : ClanContext.Tab.ClanSearch });
                        break;

                    case ClientActionType.MobileOpenAlliance:
                    {
                        // ArgInt is used only if it is a defined ClanContext.Tab value; otherwise
                        // the tab is Resources. A player without an alliance always lands on
                        // Recommendations, whatever ArgInt says.
                        var parsedTab = clientAction.ArgInt != null && Enum.IsDefined(typeof(ClanContext.Tab), clientAction.ArgInt.Value)
                            ? (ClanContext.Tab)clientAction.ArgInt.Value
                            : ClanContext.Tab.Resources;
                        AppViewModel.Forms.Open(FormType.ClanForm, new ClanContext.State { TabToOpen = user.Alliance.HasAlliance ? parsedTab : ClanContext.Tab.Recommendations});
                        break;
                    }

                    case ClientActionType.OpenMap:
                    case ClientActionType.MobileOpenMap:
                        // Any open form is closed before the scene changes.
                        AppViewModel.Forms.Close();
                        // The map is centred only when both coordinates are present. If either is
                        // missing, it opens at its default position.
                        if (clientAction.ArgInt != null 
                            && clientAction.ArgInt2 != null)
                            AppViewModel.SceneManager.OpenMap(new MapPos(clientAction.ArgInt.Value, clientAction.ArgInt2.Value), GlobalMapContext.GlobalMapStates.Normal, true);
                        else
                            AppViewModel.SceneManager.OpenMap(GlobalMapContext.GlobalMapStates.Normal, true);
                        break;

                    case ClientActionType.OpenTechnologyTree:
                        AppViewModel.Forms.Open(FormType.TechnologyFormTdr);
                        break;

                    case ClientActionType.OpenEmmittersMap:
                    case ClientActionType.MobileOpenMapTowers:
                        // Opens the map in its Towers state instead of Normal.
                        AppViewModel.Forms.Close();
                        AppViewModel.SceneManager.OpenMap(GlobalMapContext.GlobalMapStates.Towers, true);
                        break;

                    case ClientActionType.OpenSector:
                        AppViewModel.Forms.Close();
                        AppViewModel.SceneManager.OpenSector(true);
                        break;

                    case ClientActionType.MobileOpenBlackMarket:
                    {
                        // Both tab numbers are validated with Enum.IsDefined and fall back
                        // separately, to Weapons and Special. NeedToGoBack is always set for this
                        // path.
                        var tabToOpen = clientAction.ArgInt != null && Enum.IsDefined(typeof(BlackMarketContext.BMTabs), clientAction.ArgInt.Value)
                            ? (BlackMarketContext.BMTabs)clientAction.ArgInt.Value
                            : BlackMarketContext.BMTabs.Weapons;

                        var subTabToOpen = clientAction.ArgInt2 != null && Enum.IsDefined(typeof(BlackMarketContext.BMNestedTab), clientAction.ArgInt2.Value)
                            ? (BlackMarketContext.BMNestedTab)clientAction.ArgInt2.Value
                            : BlackMarketContext.BMNestedTab.Special;

                        AppViewModel.Forms.Open(FormType.BlackMarketForm, new BlackMarketContext.State { TabToOpen = tabToOpen, SubTabToOpen = subTabToOpen , NeedToGoBack = true});
                        break;
                    }
                }
            }
        }
    }
}
