namespace Assets.Model.Base.Common.Notifications
{
    /// <summary>
    /// Client_BuildingFinished is pinned to 200, and the members after it take 201 through 206
    /// implicitly.
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// Empty for buyng premium notification statuses. Premium will work as popup window like now
        /// </summary>
        None = 0,
        ResourcesConversion_Job_Finished = 142,
        Client_BuildingFinished = 200,
        Client_BuildingUpgraded,
        Client_TechnologyFinished,
        Client_TechnologyUpgraded,
        Client_TroopsQueueFinished,
        Client_CraftFinished,
        Client_EnergyRestored
    }
}
