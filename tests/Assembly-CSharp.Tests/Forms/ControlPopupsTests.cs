/*
 * Drives two shared popups through the test session. The first test fills a drop-down menu with
 * twelve items and opens its list popup with the state the menu would pass. It then reads which
 * rows are marked and which have a delimiter, and sends a row click back through the menu's answer
 * callback. The second test gives a coordinates finder some text and opens the coordinates list
 * from its click handler.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Dependencies.Utility;
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.DropDown;
using Assets.ViewModel.Base.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The popups that the shared controls open: a drop-down menu's list and the list of the
    /// coordinates found in a message's text.
    /// </summary>
    public class ControlPopupsTests : FormJobs
    {
        [Fact]
        public void TheDropDownListMarksTheCurrentItemBreaksEveryEleventhAndHandsThePickBackToItsMenu()
        {
            var menu = new DropDownMenuContext();
            // The items are named by index, so row 7 reads "item 7". The rows' positions also show
            // both the selected index and the rows without a delimiter.
            var items = Enumerable.Range(0, 12).Select(i => new DropDownItemContext.DropdownItemState { Text = "item " + i, SpriteName = string.Empty }).ToList();
            // The menu starts at index 3. The popup state below reads it back through menu.Index
            // as the current item.
            SignedInSession.Run(() => menu.Set(items.Make(), 3, false));

            // The state DropDownMenuContext.OnOpenClick opens its popup with.
            var list = OpenPopup<DropDownPopupContext>(AppViewModel.Popups, PopupType.DropDownPopup, new DropDownPopupContext.State
            {
                DropDownItems = items.Make(), CurSelectedItem = menu.Index, UseLocalization = false, OnAnswer = menu.OnSelectItem
            });

            var rows = list.PopupItems.ToList();
            Assert.Equal(12, rows.Count);
            Assert.Equal(new[] { 3 }, rows.Select((r, i) => new { r, i }).Where(x => x.r.IsSelected.Value).Select(x => x.i));
            Assert.Equal(new[] { 10, 11 }, rows.Select((r, i) => new { r, i }).Where(x => !x.r.ShowDelimeter.Value).Select(x => x.i));
            Assert.Equal("item 7", rows[7].TextValue.Value);

            // The click goes to the OnAnswer callback, which moves the menu's index and value to
            // 7. The popup closes only on a later step, so the check waits instead of asserting at
            // once.
            SignedInSession.Run(() => list.OnItemClick(7));

            Assert.Equal(7, menu.Index);
            Assert.Equal("item 7", menu.CurrValue.Value);
            SignedInSession.StepUntil(() => AppViewModel.Popups.OpenedPopupType == null, "the drop-down list to close");
        }

        [Fact]
        public void TheCoordinatesOfAMessageAreListedWithTheLastOneMarked()
        {
            var finder = new TextCoordinatesFinder();
            // The two pairs differ in sign and order, so the rows show that a negative X is parsed
            // and that the pairs are listed in the order they appear.
            finder.SetText("meet at 10:20, then -3:7");

            var list = OpenPopupBy<CoordinatesListPopupContext>(AppViewModel.Alerts, PopupType.CoordinatesListPopup, finder.OnCoordsClick);

            var rows = list.Coordinates.ToList();
            Assert.Equal(new[] { 10, -3 }, rows.Select(r => r.Coordinates.MapPos.Value.X));
            Assert.Equal(new[] { 20, 7 }, rows.Select(r => r.Coordinates.MapPos.Value.Y));
            Assert.Equal(new[] { false, true }, rows.Select(r => r.IsLastElement.Value));
        }
    }
}
