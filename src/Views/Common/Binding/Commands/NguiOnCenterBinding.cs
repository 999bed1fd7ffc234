/*
 * Passes the index of the item that UICenterOnChild centers on to the bound command, getting that
 * index from CollectionSourceBinding.GetIndexByItem.
 */
using Assets.Views.Base.Common.Binding.Collections;

namespace Assets.Views.Common.Binding.Commands
{
    using UnityEngine;

    [AddComponentMenu("NGUI/NData/OnCenter Binding")]
    public class NguiOnCenterBinding : NguiCommandBinding
    {
        public UICenterOnChild CenterOnChild;
        public CollectionSourceBinding CollectionSource;

        protected override void OnStart()
        {
            base.OnStart();
            if (!CenterOnChild)
            {
                CenterOnChild = GetComponent<UICenterOnChild>();
            }

            if (!CollectionSource)
            {
                CollectionSource = GetComponent<CollectionSourceBinding>();
            }

            // References left empty in the inspector are taken from this GameObject, and the
            // handler is attached only when both exist, since OnCenter uses both.
            if (CenterOnChild && CollectionSource)
            {
                CenterOnChild.onCenter += OnCenter;
            }
        }

        public void OnCenter(GameObject child)
        {
            var index = CollectionSource.GetIndexByItem(child);
            InvokeCommand(index);
        }
    }
}
