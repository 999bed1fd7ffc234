/*
 * Maps a three-tab selector to rating periods and reloads the shared OwnRatingSimpleContext for
 * the current user whenever the selected tab changes.
 */
using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Rating
{
    public class OwnRatingTabContext : SimpleContext
    {
        public readonly OwnRatingSimpleContext RatingSimpleContext = new OwnRatingSimpleContext();
        public readonly IntProperty TabIndex = new IntProperty();

        /// <summary>
        /// Starts at -1 so the first call from OnEnabled is not skipped for tabs 0 to 2. It
        /// persists, so re-enabling on the same tab skips the reload.
        /// </summary>
        private int _prevTabIndex = -1;


        protected override void OnEnabled()
        {
            TabIndex.OnChange += TabIndexOnChange;
            TabIndexOnChange();
        }

        protected override void OnDisabled()
        {
            TabIndex.OnChange -= TabIndexOnChange;
        }

        /// <summary>
        /// Tabs 0, 1 and 2 select this week, last week and all time. Any other value loads nothing
        /// but is still recorded.
        /// </summary>
        private void TabIndexOnChange()
        {
            if(TabIndex.Value == _prevTabIndex)
                return;

            switch (TabIndex.Value)
            {
                case 0:
                    RatingSimpleContext.Set(AppModel.UserId, Model.Base.Gameplay.Ratings.RatingPeriod.ThisWeek);
                    break;
                case 1:
                    RatingSimpleContext.Set(AppModel.UserId, Model.Base.Gameplay.Ratings.RatingPeriod.LastWeek);
                    break;
                case 2:
                    RatingSimpleContext.Set(AppModel.UserId, Model.Base.Gameplay.Ratings.RatingPeriod.AllTime);
                    break;
            }

            _prevTabIndex = TabIndex.Value;
        }
    }
}
