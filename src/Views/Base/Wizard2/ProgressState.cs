namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// InProgress is 0, so an unset state reads as not done.
    /// </summary>
    public enum ProgressState
    {
        InProgress = 0,
        Done = 1
    }
}
