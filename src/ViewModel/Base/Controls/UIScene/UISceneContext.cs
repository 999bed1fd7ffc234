using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene;
using Assets.ViewModel.Base.Popups.Hero;

namespace Assets.ViewModel.Base.Controls.UIScene
{
    /// <summary>
    /// Root context of the interface scene that lies over both the sector and the map: the
    /// managers that open popups by themselves (the bottom and building menus have views that make
    /// their own contexts). It tells the views whether the sector or the map is shown and whether
    /// animations are on.
    /// </summary>
    public class UISceneContext : RefreshableContext
    {
        public readonly TriggerManagerContext TriggerManager = new TriggerManagerContext();
        public readonly LevelUpManagerContext LevelUpManager = new LevelUpManagerContext();
        public readonly AutoReportOpeningContext AutoReportOpening = new AutoReportOpeningContext();
        public readonly HeroLevelUpManagerContext HeroLevelUpManager = new HeroLevelUpManagerContext();
        public readonly HeroResurrectionLossesViewerContext HeroResurrectionLossesViewer = new HeroResurrectionLossesViewerContext();

        public readonly BoolProperty SectorActive = new BoolProperty(true);
        public readonly BoolProperty MapActive = new BoolProperty();
        public readonly BoolProperty IsAnimationEnabled = new BoolProperty(true);

        public void PrepareToMap()
        {
            SectorActive.Set(false);
            MapActive.Set(true);
        }

        public void PrepareToSector()
        {
            MapActive.Set(false);
            SectorActive.Set(true);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.GameSettings.OnChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            IsAnimationEnabled.Set(AppModel.Settings.AnimationEnabledLocal);
        }
    }
}
