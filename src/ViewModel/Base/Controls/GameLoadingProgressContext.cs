/*
 * Declares no properties or logic of its own; everything it exposes comes from SimpleContext.
 */
#region

using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

#endregion

namespace Assets.ViewModel.Base.Controls
{
    public class GameLoadingProgressContext : SimpleContext
    {
        #region Constructor

        public GameLoadingProgressContext()
        {
        }

        #endregion

    }
}
