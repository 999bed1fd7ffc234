using UnityEngine;

namespace Assets.Views.Common.Binding.Core
{
    /// <summary>
    /// This component should be added to the GameObject on gameobject tree to define master path for sub-bindings.
    /// By default it should be added on every GameObject containing NguiDataContext.
    /// When adding NguiMasterPath on GameObject which also has NguiDataContext on it,
    /// MasterPath property process should postpone until DataContext added to the binding matching tree.
    /// </summary>
    [AddComponentMenu("NGUI/NData/Master Path")]
	public class NguiMasterPath: MonoBehaviour
	{
        /// <summary>
        /// An empty value still registers as a master path for matching depths.
        /// </summary>
        public string MasterPath = string.Empty;
	}
}
