using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    /// <summary>
    /// Loads a prefab from Resources by the path held in a bound string property and keeps it as a
    /// single child of this object.
    /// </summary>
    [AddComponentMenu("Braredex/Binding/Prefab Binding")]
    public class PrefabBinding : NguiBinding
    {
        #region Fields
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _prefabPath;
        private GameObject _prefab;
        private Property<string> _stringProperty;
        #endregion

        #region Constructors

        public PrefabBinding()
        {
            _prefabPath = string.Empty;
        }
        #endregion

        #region Overridden members

        protected override void OnAwake()
        {
            // Runs before base.OnAwake, so it only acts if a property is already bound; otherwise
            // the first OnChange loads the prefab.
            AddChildToCurrentObject();
            base.OnAwake();
        }
        protected override void Unbind()
        {
            Unsubscribe(ref _stringProperty);
        }

        protected override void Bind()
        {
            _stringProperty = FindProperty<string>(Path);
            if (_stringProperty != null)
            {
                _stringProperty.OnChange += OnChange;
            }
        }

        protected override void OnChange()
        {
            AddChildToCurrentObject();
            BaseOnChange();
        }
        #endregion

        #region Utils

        private void AddChildToCurrentObject()
        {
            // Null, empty or unchanged paths do nothing, so setting the same path again never
            // duplicates the child.
            if (_stringProperty != null && _stringProperty.Value != null && _stringProperty.Value.Length > 0
                && !_prefabPath.Equals(_stringProperty.Value))
            {
                // The previous child is found by name, which works because the loaded prefab is
                // renamed to its path below; only the first match is destroyed.
                foreach (Transform childTransform in gameObject.transform)
                {
                    if (!childTransform.name.Equals(_prefabPath))
                    {
                        continue;
                    }
                    Destroy(childTransform.gameObject);
                    break;
                }
                // The path is recorded before loading, so a missing prefab is not retried until
                // the path changes.
                _prefabPath = _stringProperty.Value;
                _prefab = Resources.Load(_stringProperty.Value) as GameObject;
                if (_prefab == null)
                {
                    Log.WarnFormat("Prefab \"{0}\" doesn't exists", _stringProperty.Value);
                    return;
                }
                // Renames the loaded prefab asset itself, so the added child carries the path as
                // its name for later removal.
                _prefab.name = _stringProperty.Value;
                NGUITools.AddChild(gameObject, _prefab);
            }
        }
        #endregion
    }
}
