/*
 * Base class for one row of a building bonus table: it stores the row's level, whether it is the
 * player's current level, and a background flag that alternates with the level.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
	public abstract class BaseBonusPopupItemContext : SimpleContext
	{
		public readonly IntProperty BonusLevel = new IntProperty();

		public readonly BoolProperty NeedBackground = new BoolProperty();

		public readonly BoolProperty NeedHighlight = new BoolProperty();

		protected BaseBonusPopupItemContext(int level, bool needHighlight)
		{
			BonusLevel.Set(level);
			// True for even levels (2, 4, ...) and false for odd ones, so the flag alternates from
			// row to row.
			NeedBackground.Set(level % 2 == 0);
			NeedHighlight.Set(needHighlight);
		}
	}
}
