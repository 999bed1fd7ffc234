namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// Started is 0, so an unset state reads as not finished.
    /// </summary>
    public enum ProgressState
    {
        Started = 0,
        Finished = 1
    }
}
