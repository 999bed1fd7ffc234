/*
 * Declares a view whose context type is SectorTopPanelContext. It adds no members, so all its
 * behavior comes from BaseView.
 */
using Assets.Views.Common.Binding;
using Assets.Views.Common.Buttons;
using UnityEngine;
using Assets.Views.Base.Common;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Controls.UIScene;
using Assets.Views.Common.Utils;

namespace Assets.Views.Base.Controls.UIScene
{
    public class SectorTopPanelView : BaseView<SectorTopPanelContext>
    {
        
    }
}
