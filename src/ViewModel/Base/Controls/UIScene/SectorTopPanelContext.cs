/*
 * Binds the sector's top panel to the user's level and experience: Subscribe listens to both
 * experience events, and Refresh copies the current values into the properties. The resource
 * header is a child context with its own data.
 */
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls.UIScene
{
    /// <summary>
    /// Top panel of the sector: the resource header and the user's level and experience.
    /// </summary>
    public class SectorTopPanelContext : RefreshableContext
    {
        public readonly HeaderResourcesContext Resources = new HeaderResourcesContext();
        public readonly IntProperty Level = new IntProperty();
        public readonly LongProperty Experience = new LongProperty();

        protected override void Subscribe(UserReadContext user)
        {
            // Both events are subscribed because Refresh reads level and experience together.
            Subscriber.Enable(user.Experience.OnChanged);
            Subscriber.Enable(user.Experience.OnLevelChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            Level.Set(user.Experience.Level);
            Experience.Set(user.Experience.Experience);
        }
    }
}
