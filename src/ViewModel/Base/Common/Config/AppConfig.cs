using System;

namespace Assets.ViewModel.Base.Common.Config
{
    /// <summary>
    /// Settings the app view is given in the scene and passes to AppViewModel.Init.
    /// </summary>
    [Serializable]
    public class AppConfig
    {
    }
}
