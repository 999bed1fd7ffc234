/*
 * Shows or hides the two waiting sprites together and the background on its own; any sprite left
 * unassigned is skipped, so a partial setup still works.
 */
using UnityEngine;

public class LoadingIndicator : MonoBehaviour
{
    [SerializeField] private UISprite _background;
    [SerializeField] private UISprite _waitingView1;
    [SerializeField] private UISprite _waitingView2;

    public UISprite Background { get { return _background; } }

    public void Set(bool waitingViewEnabled, bool backgroundEnabled)
    {
        if (_waitingView1 != null)
            _waitingView1.enabled = waitingViewEnabled;

        if (_waitingView2 != null)
            _waitingView2.enabled = waitingViewEnabled;

        if (_background != null)
            _background.enabled = backgroundEnabled;
    }
}
