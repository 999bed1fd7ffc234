/*
 * Creates one list item by cloning Template under this object through AddChildWithInit, then
 * prepares the clone before it is returned. Nested list templates that point back to the clone are
 * redirected to the shared Template, drag cameras with no target get DraggableCamera, and an added
 * NguiItemDataContext receives the item's context and index.
 */
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Utils;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;


namespace Assets.Views.Base.Common.Binding.Collections
{
    [System.Serializable]
    [AddComponentMenu("NGUI/NData/List Item Template")]
    public class NguiListItemTemplate : MonoBehaviour
    {
        // NOTE: This field must public to simplify stacked lists scroll view
        // possibility. Otherwise we have to duplicate functional from scrollview
        // collection wrapper.
        public UIDraggableCamera DraggableCamera;
        public GameObject Template;

        /// <summary>
        /// Returns null when no Template is set; otherwise returns what AddChildWithInit produces,
        /// with the callback below applied to the new instance.
        /// </summary>
        public GameObject Instantiate(Context itemContext, int index)
        {
            if (Template == null)
            {
                return null;
            }

            var item = gameObject.AddChildWithInit(
                Template,
                instance =>
                {
                    var bindings = instance.GetComponentsInChildren<NguiListItemTemplate>();
                    foreach (var binding in bindings)
                    {
                        // A nested template whose Template refers to the new clone itself is
                        // pointed back at the shared Template, so nested lists keep cloning the
                        // template and not a live item.
                        if (binding.Template == instance)
                        {
                            binding.Template = Template;
                        }
                    }

                    if (DraggableCamera != null)
                    {
                        var dragCameras = instance.GetComponentsInChildren<UIDragCamera>();
                        foreach (var dragCamera in dragCameras)
                        {
                            if (dragCamera.draggableCamera == null)
                            {
                                dragCamera.draggableCamera = DraggableCamera;
                            }
                        }
                    }

                    var dataContext = instance.AddComponent<NguiItemDataContext>();
                    // The context is set while the instance sits under this object, and the parent
                    // is cleared again before the index is set.
                    instance.transform.parent = transform;
                    dataContext.SetContext(itemContext);
                    instance.transform.parent = null;
                    dataContext.SetIndex(index);
                },
                false);

            return item;
        }
    }
}
