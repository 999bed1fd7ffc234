/*
 * When the bound value changes, sets the sprite fully transparent and replays the alpha tween from
 * its beginning, so its visibility then follows the tween; layout, localizer and widget processing
 * are turned off.
 */
using Assets.Views.Base.Common.BindingListeners;
using UnityEngine;

namespace Assets.Views.Common.BindingListeners
{
    public class SpriteFadeOutBindingListener : BaseBindingListener<UISprite>
    {
        public TweenAlpha Tween;

        protected override bool EnableLayoutProcessing { get { return false; } }
        protected override bool EnableLocalizerProcessing { get { return false; } }
        protected override bool EnableWidgetProcessing { get { return false; } }

        protected override void OnChange()
        {
            TargetObject.alpha = 0;
            Tween.ResetToBeginning();
            Tween.PlayForward();
        }
    }
}
