namespace Assets.ViewModel.Base.Popups.Hero
{
    /// <summary>
    /// Trigger indices of the merge animation; None is the resting state.
    /// </summary>
    public enum MergeMaterialsAnimType
    {
        None
    }
}
