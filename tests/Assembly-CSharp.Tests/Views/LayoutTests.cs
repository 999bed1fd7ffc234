/*
 * Checks that a horizontal JustifiedLineLayout with IncludeBorders set places a single 50-wide
 * child at x = 0 inside a 300-wide row widget. The test builds the Panel, Row and Item hierarchy
 * by hand and runs the layout once.
 */
using Assets.Views.Common.Layouts;
using UnityEngine;
using Xunit;

namespace Assembly_CSharp.Tests.Views
{
    public class LayoutTests
    {
        [Fact]
        public void JustifiedLayoutWithBordersPutsALoneChildOnTheStartEdge()
        {
            EngineLoop.Reset();
            var panel = new GameObject("Panel");
            panel.AddComponent<UIPanel>();
            var row = new GameObject("Row");
            row.transform.parent = panel.transform;
            row.AddComponent<UIWidget>().SetDimensions(300, 40);
            var layout = row.AddComponent<JustifiedLineLayout>();
            layout.LayoutType = JustifiedLineLayout.ControlsLayoutType.Horizontal;
            layout.IncludeBorders = true;
            var item = new GameObject("Item");
            item.transform.parent = row.transform;
            item.AddComponent<UIWidget>().SetDimensions(50, 40);

            // This call comes only after Item is parented and sized, so the one child is in place
            // when the layout runs.
            layout.Execute();

            // One child with borders has no step between ends, so it stays on the start edge.
            Assert.Equal(0f, item.transform.localPosition.x);
        }
    }
}
