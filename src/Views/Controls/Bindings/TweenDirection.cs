namespace Assets.Views.Controls.Bindings
{
    /// <summary>
    /// Where the sector menu slides to; None (0) leaves it where it is.
    /// </summary>
    public enum TweenDirection
    {
        None = 0,
        TweenLeftToRight = 1,
        TweenRightToCenter = 2,
        TweenRightToLeft = 3
    }
}
