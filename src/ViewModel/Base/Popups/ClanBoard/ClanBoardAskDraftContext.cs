/*
 * Backs a popup for asking the alliance for a drawing part. The constructor fills the Technology
 * dropdown with an "any" entry plus one entry per scene object type that has drawing info not
 * blocked for trade. The technology shown is the type at that drawing's id minus 100, and
 * _techTypes maps each dropdown index to that technology id. Picking a technology rebuilds the
 * Drawing dropdown, with _drawParts mapping each index to a zero-based part. OnAskClick needs a
 * real choice in both menus and sends a drawing request whose type id is the technology id plus
 * 100.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;

namespace Assets.ViewModel.Base.Popups.ClanBoard
{
    public class ClanBoardAskDraftContext : PopupContext
    {
        public readonly DropDownMenuContext Technology = new DropDownMenuContext();
        public readonly DropDownMenuContext Drawing = new DropDownMenuContext();

        public readonly BoolProperty IsCommandSent =
            new BoolProperty(true);

        private readonly Dictionary<int, int> _techTypes = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _drawParts = new Dictionary<int, int>();

        public readonly StringProperty Warning =
            new StringProperty();

        public ClanBoardAskDraftContext()
        {
            // The warning uses the Resources group's MessageLiveTime divided by 24 with integer
            // division, e.g. 72 gives 3 and 30 gives 1.
            StaticAllianceData.AllianceWallTypeSettings settings =
                StaticData.Current.AllianceData.AllianceWallSettings[WallMessageGroupId.Resources];
            Warning.Set(
                Localizer.Instance.Localize("popups-clanBoard_createEvent_activeTime", settings.MessageLiveTime / 24));

            var any = Localization.Get("forms-formTradeGate_drawsOffersGroup_technology_any");
            int index = 0;

            IEnumerable<string> technologies = new List<string>() { any };
            _techTypes.Clear();
            // Index 0 is the "any" entry and maps to type id 0.
            _techTypes.Add(index++, 0);

            foreach (SceneObjectType element in StaticData.Current.SceneObjectTypes
                                    .Where(e => e.DrawingInfo != null && e.DrawingInfo.IsBlockedForTrade != true)
                )
            {
                // The drawing's id minus 100 gives the technology type; UpdateDrawings and
                // OnAskClick add the 100 back.
                SceneObjectType tech = StaticData.GetObjectType(element.Id - 100);
                technologies = technologies.Concat(new[]
                {
                    (string) tech.Name
                });
                // index grows in step with the Concat, so each key equals that entry's position in
                // the dropdown list.
                _techTypes.Add(index++, tech.Id);
            }

            Technology.Set(technologies.Select(gainTech =>
                       new DropDownItemContext.DropdownItemState() {SpriteName = string.Empty, Text = gainTech})
                                       .ToList());
            // Passing -1 makes UpdateDrawings look up type id 99; unless that type has drawing
            // info, the menu holds only the "all" entry.
            UpdateDrawings(Drawing, -1);

            // Subscribed here and removed in OnCloseClick.
            Technology.OnItemSelected += OnTechnologySelected;
        }

        private void UpdateDrawings(DropDownMenuContext drawingMenu, int techTypeId)
        {
            // Turns the technology id back into its drawing type id, e.g. technology 5 gives type
            // 105.
            SceneObjectType techType = StaticData.GetObjectType(techTypeId + 100);
            var drawings = new List<string>();
            var any = Localization.Get("controls-filters-resourceFilter_all");
            var drawingPart = Localization.Get("forms-formTradeGate_drawsOffersGroup_drawingPart");

            drawings.Add(any);

            _drawParts.Clear();
            // The "all" entry sits at index 0 and maps to part -1.
            _drawParts.Add(drawings.Count - 1, -1);

            int partCount = 0;
            if (techType != null && techType.DrawingInfo != null)
            {
                partCount = techType.DrawingInfo.PartsCount;
            }

            // Builds an array of ones with one slot per part, so every slot passes the > 0 check;
            // 3 parts give "... 1", "... 2", "... 3" mapped to parts 0, 1, 2.
            var drawingParts = Enumerable.Repeat(1, partCount).ToArray();
            for (int index = 0; drawingParts != null && index < drawingParts.Length; index++)
            {
                if (drawingParts[index] > 0)
                {
                    drawings.Add(drawingPart + " " + (index + 1));
                    _drawParts.Add(drawings.Count - 1, index);
                }
            }

            drawingMenu.Set(drawings.Select(drawing =>
                    new DropDownItemContext.DropdownItemState() {SpriteName = string.Empty, Text = drawing}).ToList());
        }

        private void OnTechnologySelected()
        {
            OnTechnologySelected(Technology, Drawing, _techTypes);
        }

        private void OnTechnologySelected(DropDownMenuContext technolgy, DropDownMenuContext drawing,
            IDictionary<int, int> technologyTypes)
        {
            int selectedIndex = technolgy.Index;
            // Ignores an index outside the mapping, such as -1 when nothing is selected.
            if (selectedIndex >= technologyTypes.Count || selectedIndex < 0)
            {
                return;
            }

            int techTypeId = technologyTypes[selectedIndex];
            UpdateDrawings(drawing, techTypeId);
        }

        public void OnAskClick()
        {
            // Index 0 in both menus is the "any"/"all" entry, so a concrete technology and part
            // are required.
            if (Technology.Index == 0 || Drawing.Index == 0)
            {
                AppModel.Notifications.Push("popups-clanBoard_alert_fillAllFields");
                return;
            }

            int techTypeId = _techTypes[Technology.Index];
            int part = _drawParts[Drawing.Index];
            var message =
                new AllianceWallMessage
                {
                    GroupId = WallMessageGroupId.Drawings,
                    TypeId = WallMessageTypeId.DrawingRequest,
                    Icon = WallMessageIconTypeId.Drawings,
                    CreatorId = AppModel.UserId,
                    RequestedDrawing = new DrawingPart
                    {
                        TypeId = techTypeId + 100,
                        Part = part
                    }
                };

            // Stays false while the command runs; the popup closes on success or error, and
            // IsFinished restores true.
            IsCommandSent.Set(false);

            (new AllianceWallAddCmd(message))
                .IfOk(m => OnCloseClick())
                .IfError(m => OnCloseClick())
                .IfFinished(m => IsCommandSent.Set(true))
                .Execute();
        }

        public void OnCloseClick()
        {
            // Unsubscribes the handler added in the constructor before closing.
            Technology.OnItemSelected -= OnTechnologySelected;
            Close(false);
        }
    }
}
