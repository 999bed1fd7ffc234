/*
 * Holds the three element contexts of one tech-tree row in the fixed slots First, Second and
 * Third. The row adds no logic of its own beyond what SimpleContext provides.
 */
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Forms.Common;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Forms.ScientificCenter
{
    public class TechTreeRowContext : SimpleContext
    {
        public readonly TechTreeElementContext First = new TechTreeElementContext();
        public readonly TechTreeElementContext Second = new TechTreeElementContext();
        public readonly TechTreeElementContext Third = new TechTreeElementContext();
    }
}
