/*
 * Base component for numbered items on a story map view, with two subclasses for level-up and
 * story items. Reset collects child text meshes and a drag handler. SetView then assigns the view
 * and an item index; it hides the item when there is no index and otherwise shows the item's
 * one-based number in every text mesh. The subclasses call SetContext after the base has accepted
 * a valid index.
 */
using System.Collections.Generic;
using System.Globalization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Buttons;
using Assets.Views.Controls;
using UnityEngine;

namespace Assets.Views.Common.Binding.Core
{
    public class StoryMapItemDataContext : NguiItemDataContext
    {
        public int ItemIndex;
        public DragHandler Handler;
        protected StoryMapView View;
        public List<TextMesh> TextMeshes = new List<TextMesh>();

        /// <summary>
        /// Child lookups run only when nothing is cached yet: text meshes when the list is empty,
        /// and the handler when it is unset or destroyed.
        /// </summary>
        public virtual void Reset()
        {
            if (TextMeshes.Count == 0)
                TextMeshes.AddRange(GetComponentsInChildren<TextMesh>());
            if (!Handler)
                Handler = GetComponentInChildren<DragHandler>();
        }

        public virtual void SetView(StoryMapView storyMapView, int? itemIndex)
        {
            View = storyMapView;
            // A null index deactivates the GameObject and keeps the previous ItemIndex, though
            // View is still stored.
            if (!itemIndex.HasValue)
            {
                gameObject.SetActive(false);
                return;
            }
            ItemIndex = itemIndex.Value;
            // Labels are one-based and culture-invariant: index 0 shows "1" and index 9 shows
            // "10".
            if (TextMeshes.Count > 0)
            {
                foreach (var textMesh in TextMeshes)
                    textMesh.text = (ItemIndex + 1).ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    public class StoryMapLevelUpItemDataContext : StoryMapItemDataContext
    {
        public void OnEnable()
        {
            if (View == null || View.Context == null)
            {
                return;
            }
        }

        protected void OnDisable()
        {
            if (View == null || View.Context == null)
            {
                return;
            }
        }

        public override void SetView(StoryMapView storyMapView, int? itemIndex)
        {
            base.SetView(storyMapView, itemIndex);
            // SetContext is reached only for a valid index, never for an item the base has just
            // hidden.
            if (itemIndex != null)
            {
                SetContext();
            }
        }

        protected void SetContext()
        {
            if (View == null || View.Context == null)
            {
                return;
            }
        }
    }

    public class StoryMapStoryItemDataContext : StoryMapItemDataContext
    {
        public void OnEnable()
        {
            if (View == null || View.Context == null)
            {
                return;
            }
        }

        public override void SetView(StoryMapView storyMapView, int? itemIndex)
        {
            base.SetView(storyMapView, itemIndex);
            if (itemIndex != null)
            {
                SetContext();
            }
        }

        protected void OnDisable()
        {
            if (View == null || View.Context == null)
            {
                return;
            }
        }

        protected void SetContext()
        {
            if (View == null || View.Context == null)
            {
                return;
            }
        }
    }
}
