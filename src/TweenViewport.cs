/*
 * Maps the tween factor from 0..1 onto a Balance of -1..1; for example, 0.25 gives -0.5.
 */
using Assets.Views.Common.Misc;
using UnityEngine;

[AddComponentMenu("Tween Viewport")]
public class TweenViewport : UITweener
{
    public ViewportBalancer Balancer;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Balancer.Balance = factor * 2f - 1f;
    }
}
