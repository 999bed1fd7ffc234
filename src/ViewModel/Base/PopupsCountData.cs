namespace Assets.ViewModel.Base
{
    /// <summary>
    /// Event sent through StaticEvent whenever a popup manager opens or closes a popup; it carries
    /// nothing, listeners read the counts themselves.
    /// </summary>
    public struct PopupsCountData
    {
    }
}
