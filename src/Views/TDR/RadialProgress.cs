/*
 * Copies its public value into the fill amount of the UISprite on the child named Progress every
 * frame; Awake needs that child to exist.
 */
using UnityEngine;

namespace Assets.Views.TDR
{
    public class RadialProgress : MonoBehaviour
    {
        public float value;
        UISprite _progressSprite;

        protected void Awake()
        {
            var progressTransform = transform.Find("Progress");
            _progressSprite = progressTransform.GetComponent<UISprite>();
        }

        protected void Update()
        {
            _progressSprite.fillAmount = value;
        }
    }
}
