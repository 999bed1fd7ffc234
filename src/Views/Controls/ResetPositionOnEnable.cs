/*
 * Resets a scroll view's position when the component starts, and again at the end of each frame in
 * which it is enabled.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Views.Controls
{
    public class ResetPositionOnEnable : MonoBehaviour
    {
        [System.NonSerialized]
        UIScrollView _scrollView;

        public void Awake()
        {
            _scrollView = GetComponent<UIScrollView>();

            // Falls back to the project's ScrollView; with neither present, Awake throws.
            _scrollView = _scrollView ?? GetComponent<Common.UI.ScrollView>();
            
            if(_scrollView == null)
                throw new System.NullReferenceException("ResetPositionOnEnable: Cant find UIScrollView on GameObject");
        }

        public void Start()
        {
            if (_scrollView != null)
            {
                _scrollView.ResetPosition();
            }
        }

        public void OnEnable()
        {
            if(_scrollView == null)
                return;

            StartCoroutine(ResetPosition());
        }

        private IEnumerator ResetPosition()
        {
            // Waiting for the end of the frame runs the reset after all of that frame's Update and
            // LateUpdate calls.
            yield return new WaitForEndOfFrame();
            _scrollView.ResetPosition();
        }
    }
}
