namespace Assets.ViewModel.Base.Popups
{
    /// <summary>
    /// Raised through StaticEvent each time a popup opens or closes, so listeners recount the
    /// open popups.
    /// </summary>
    public class PopupsCountData
    {
    }
}
