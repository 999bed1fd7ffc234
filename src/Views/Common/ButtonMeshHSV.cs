/*
 * Tints a mesh on button press. Awake sets the target renderer's material colour to FromColor, and
 * OnPress tweens to ToColor over 0.1 s when pressed and back to FromColor when released.
 */
using UnityEngine;

namespace Assets.Views.Common
{
    public class ButtonMeshHSV : MonoBehaviour
    {
        public GameObject TweenTarget;
        public Color ToColor = new Color(1,1,1,0.07f);
        public Color FromColor = new Color(1, 1, 1, 0f);

        public void Awake()
        {
            TweenTarget.GetComponent<Renderer>().material.color = FromColor;
        }

        public void OnPress(bool isDown)
        {
            TweenColor.Begin(TweenTarget, 0.1f, isDown ? ToColor : FromColor).PlayForward();
        }
    }
}
