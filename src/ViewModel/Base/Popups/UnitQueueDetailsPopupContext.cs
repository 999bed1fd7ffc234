/*
 * Lays out a unit queue as troop cells. Each full cell holds UnitsInOneCell units, and one extra
 * cell holds any remainder. More than five cells switches the layout to multiline.
 */
namespace Assets.ViewModel.Base.Popups
{
    using System.Collections.Generic;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Gameplay.Troops;
    using Assets.Model.Base.Gameplay.Units;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.ViewModel.Base.Controls;
    using Assets.ViewModel.Base.Forms.SendTroops;
    using Assets.ViewModel.Base.Forms.UnitInfo;

    public class UnitQueueDetailsPopupContext : PopupContext<UnitQueueDetailsPopupContext.State>
    {
        private const int MaxCellsInOneLine = 5;

        public readonly BoolProperty IsMultiline = new BoolProperty();
        public readonly IntProperty NumQueues = new IntProperty();
        public readonly Collection<TroopCellContext> QueueBlocks = new Collection<TroopCellContext>();

        public UnitQueueDetailsPopupContext()
        { }

        protected override void Set()
        {
            // For example, 6 cells is above the limit of 5, so this is true.
            IsMultiline.Set(CurrentState.CellsCount > MaxCellsInOneLine);
            NumQueues.Set(CurrentState.CellsCount);
            QueueBlocks.Set(CreateTroopCells());
        }

        private void OnOpenCallback()
        {
            AppViewModel.Forms.Open(FormType.UnitInfoForm, new UnitInfoContext.State((TroopsTypeId)CurrentState.UnitSot.Id, UnitWrapperReadOnly.UnitSource.Default));
        }

        private void OnCloseClick()
        {
            Close(false);
        }

        private IEnumerable<TroopCellContext> CreateTroopCells()
        {
            var cells = new Collection<TroopCellContext>();

            // Integer division, so UnitsInOneCell must not be zero. For example, 23 units at 5 per
            // cell gives 4 full cells and a remainder of 3, which becomes a fifth cell.
            long integerCellCount = CurrentState.TotalUnitsCount / CurrentState.UnitsInOneCell;
            if (CurrentState.CellsCount > 0)
            {
                // A single context is built and the same instance is added once per full cell.
                var cell = CreateOneTroopCell(CurrentState.UnitsInOneCell);
                for (int i = 0; i < integerCellCount; ++i)
                {
                    cells.Add(cell);
                }
            }

            // The remainder cell is added whether or not CellsCount is positive.
            long fraction = CurrentState.TotalUnitsCount % CurrentState.UnitsInOneCell;
            if (fraction != 0)
            {
                cells.Add(CreateOneTroopCell(fraction));
            }

            return cells;
        }

        private TroopCellContext CreateOneTroopCell(long numUnits)
        {
            var ctx = new TroopCellContext();
            ctx.Set(CurrentState.UnitSot, numUnits, 0, false, null);
            ctx.SetViewMode(true);
            return ctx;
        }

        public class State
        {
            public SceneObjectType UnitSot;
            /// <summary>
            /// CellsCount drives the multiline flag and NumQueues only; the cells themselves come
            /// from the two unit counts.
            /// </summary>
            public int CellsCount;
            public long UnitsInOneCell;
            public long TotalUnitsCount;
        }
    }
}
