using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base;
using BoolProperty = Assets.ViewModel.Base.Common.Contextes.Core.BoolProperty;

namespace Assets.ViewModel.Base.Controls.MainScene
{
    /// <summary>
    /// Shows the promo only once its texture is loaded, so the banner never appears without an
    /// image.
    /// </summary>
    public class CrossPromoManagerContext : RefreshableContext
    {
        public readonly BoolProperty PromoAvailable = new BoolProperty(false);

        private int _loadVersion;

        public CrossPromoManagerContext()
        {
        }

        public void HidePromo()
        {
            _loadVersion++;
            PromoAvailable.Set(false);
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            Subscriber.Enable(AppModel.CrossPromos.CurrentChanged);
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            var current = AppModel.CrossPromos.Current;
            var version = ++_loadVersion;

            // A missing or unavailable promo hides the banner at once, without waiting on any
            // load.
            if (current == null || !current.IsAvailable())
            {
                PromoAvailable.Set(false);
                return;
            }

            // The flag is raised only from the load callback, so it stays at its old value while
            // the texture loads. A load overtaken by a later Refresh or HidePromo is ignored.
            AppView.WebTextures.GetOrLoad(current.TextureUrl, texture =>
            {
                if (version == _loadVersion)
                    OnTextureLoaded();
            });
        }

        private void OnTextureLoaded()
        {
            PromoAvailable.Set(true);
        }
    }
}
