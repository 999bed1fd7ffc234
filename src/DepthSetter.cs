/*
 * On each enable, sets this object's camera depth to the BasicLayer camera's depth plus
 * DepthOffset, using 0 when that layer has no camera.
 */
using UnityEngine;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;

public class DepthSetter : MonoBehaviour
{
    public Camera Camera;
    public LayerId BasicLayer;
    public float DepthOffset;

    private void OnEnable()
    {
        if(!Camera)
        {
            Camera = GetComponent<Camera>();
        }

        if(!Camera)
        {
            return;
        }

        var layerCamera = AppViewModel.Layers.GetLayerCamera(BasicLayer);
        Camera.depth = (layerCamera ? layerCamera.depth : 0) + DepthOffset;
    }
}
