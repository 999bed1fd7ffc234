// Stand-in for the NGUI interface kit: UISlider, a progress bar that can also run on by itself
// towards full in the time that is left.
using UnityEngine;

public class UISlider : UIProgressBar
{
    /// <summary>
    /// Where the bar's stop mark sits, as a fraction of the bar.
    /// </summary>
    public double StopPosition { get; set; }

    private float mLeftTime;

    private float mSpeed;

    /// <summary>
    /// Seconds until the bar is full; with ProgressValue it sets how fast the bar runs on.
    /// </summary>
    public float LeftTime
    {
        get { return mLeftTime; }
        set
        {
            mLeftTime = value;
            UpdateSpeed();
        }
    }

    /// <summary>
    /// The current progress: sets the value, from which the bar runs on to full in LeftTime.
    /// </summary>
    public float ProgressValue
    {
        get { return value; }
        set
        {
            this.value = value;
            UpdateSpeed();
        }
    }

    private void UpdateSpeed()
    {
        mSpeed = mLeftTime > 0f ? (1f - value) / mLeftTime : 0f;
    }

    protected void Update()
    {
        if (mSpeed > 0f && value < 1f)
        {
            value += mSpeed * Time.deltaTime;
        }
    }
}
