using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls.MainScene
{
    /// <summary>
    /// The menu along the top of the main scene, over the sector and the map: the resource
    /// header, the user's name, level and experience, and whether the map is the scene shown.
    /// </summary>
    public class TopMenuContext : RefreshableContext
    {
        public readonly HeaderResourcesContext Resources = new HeaderResourcesContext();
        public readonly StringProperty UserName = new StringProperty();
        public readonly IntProperty Level = new IntProperty();
        public readonly LongProperty Experience = new LongProperty();
        public readonly BoolProperty MapActive = new BoolProperty();

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Experience.OnChanged);
            Subscriber.Enable(user.Experience.OnLevelChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // The own note may not have arrived yet; the name then stays empty.
            var note = AppModel.UserNotes[user.Id];
            UserName.Set(note != null ? note.UserName : string.Empty);
            Level.Set(user.Experience.Level);
            Experience.Set(user.Experience.Experience);
            MapActive.Set(AppViewModel.SceneManager.UiSceneContext.MapActive.Value);
        }

        public void OnSwitchSceneClick()
        {
            if (AppViewModel.SceneManager.UiSceneContext.MapActive.Value)
                AppViewModel.SceneManager.OpenSector();
            else
                AppViewModel.SceneManager.OpenMap(AppViewModel.SceneManager.NormalMapPosition);
            MapActive.Set(AppViewModel.SceneManager.UiSceneContext.MapActive.Value);
        }
    }
}
