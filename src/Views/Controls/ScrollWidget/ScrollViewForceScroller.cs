/*
 * When enabled, this waits half a second and then moves the scroll view by positive y across
 * frames until the total reaches the height provider's height. If the threshold is in use, it acts
 * only when the screen is shorter than the threshold. If activity checking is on, it acts only
 * when the provider is active after the delay. A missing view or provider, or a used threshold of
 * zero or less, disables it.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Views.Controls.ScrollWidget
{
    public class ScrollViewForceScroller : MonoBehaviour
    {
        public UIScrollView ScrollView;
        public UIWidget HeightProvider;
        public int ThresholdScreenHeight;
        public bool UseThresholdScreenHeight;
        public bool CheckHeightProviderActivity;
        public int StepsQuantity = 100;

        protected void OnEnable()
        {
            if (ScrollView == null 
                || HeightProvider == null 
                || UseThresholdScreenHeight && ThresholdScreenHeight <= 0)
            {
                return;
            }

            var isNeedToScroll = false;

            if (UseThresholdScreenHeight)
            {
                var currentScreenHeight = NGUITools.screenSize.y;
            
                isNeedToScroll = currentScreenHeight < ThresholdScreenHeight;    
            }
            
            if (UseThresholdScreenHeight && isNeedToScroll || !UseThresholdScreenHeight)
            {
                StartCoroutine(MoveScrollViewWithDelay());
            }

        }

        private IEnumerator MoveScrollViewWithDelay()
        {
            yield return new WaitForSeconds(0.5f);

            if (CheckHeightProviderActivity && HeightProvider.gameObject.activeSelf || !CheckHeightProviderActivity)
            {
                 StartCoroutine(Scroll());
            }
        }

        private IEnumerator Scroll()
        {
            // This is integer division. For example, a height of 250 with 100 steps moves 2 per
            // frame for 125 frames. Shorter heights still move 1 per frame, and 0 steps counts as
            // 1.
            var scrollDelta = Mathf.Max(1, HeightProvider.height / (StepsQuantity == 0 ? 1 : StepsQuantity));
            var totalDelta = 0f;
            // The height is reread on every frame, so a provider that changes size mid-scroll
            // changes where scrolling stops.
            while (totalDelta < HeightProvider.height)
            {
                ScrollView.MoveRelative(new Vector3(0f, scrollDelta));
                totalDelta += scrollDelta;
                yield return null;
            }
        }
    }
}
