/*
 * Places a sector treasure at its cell, keeps its drawing depth in step with the parent sector,
 * and handles clicks and removal. A context change recomputes position and depth and hands the
 * sector's drag camera to the drag handler. A click asks the context whether the treasure can be
 * collected, plays the press animation only if it can, and reports the click. Destroy waits for a
 * running disappearing animation before removing the object.
 */
using System.Collections;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using Assets.Views.Base.Controls.MainScene.Sector.Building;
using Assets.Views.Common.Buttons;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Sector
{
    public class SectorTreasureView : SectorBuildingDataContext
    {
        private float _zFactor;

        public GameObject PressAnimation;

        public UIWidget StaticImage;

        public DragHandler DragHandler;

        public GameObject ShiftedContainer;

        /// <summary>
        /// Setting this re-applies depth at once, so the new factor takes effect without waiting
        /// for a context change.
        /// </summary>
        public float ZFactor
        {
            get { return _zFactor; }
            set
            {
                _zFactor = value;
                UpdateDepth();
            }
        }

        public int ShiftedContainerDepthOffset { get; set; }

        protected override void OnContextChanged()
        {
            if (Context is SectorTreasureContext)
            {
                transform.localPosition = SectorUtilities.CalculatePosition((Context as SectorTreasureContext).Position.X, 
                    (Context as SectorTreasureContext).Position.Y, 0 , 0, false);
                UpdateDepth();

                if (DragHandler != null)
                {
                    // ParentView is read here, so it has to be assigned before the context
                    // changes.
                    DragHandler.DragCamera = ParentView.SectorDragCamera;
                }
            }
        }

        protected void UpdateDepth()
        {
            if (ParentView == null)
            {
                return;
            }
            // The object and its shifted container start from the same sector-relative depth; the
            // container adds ShiftedContainerDepthOffset on top of it.
            var depthRelativeToSector = SectorBuildingDepthManager.GetDepthRelativeToSector(ParentView.SectorWidget, transform);
            SectorBuildingDepthManager.SetSectorObjectDepth(gameObject, depthRelativeToSector, ZFactor, true, true, 0);
            SectorBuildingDepthManager.SetSectorObjectDepth(ShiftedContainer, depthRelativeToSector + ShiftedContainerDepthOffset, ZFactor, true, true, -depthRelativeToSector);
        }

        public void Awake()
        {
            if (null != PressAnimation)
            {
                PressAnimation.SetActive(false);
            }
            if (null != StaticImage)
            {
                StaticImage.gameObject.SetActive(true);
            }
        }

        public void OnClick()
        {
            // Availability is read once, so the animation and the Click call get the same answer.
            bool isTreasureAvailable = false;
            if (Context is SectorTreasureContext)
            {
                isTreasureAvailable = (Context as SectorTreasureContext).CanBeCollected();
            }

            if (isTreasureAvailable && (null != PressAnimation))
            {
                PressAnimation.SetActive(true);
            }

            if (Context is SectorTreasureContext)
            {
                (Context as SectorTreasureContext).Click(isTreasureAvailable);
            }
        }

        public void Destroy()
        {
            if (null != PressAnimation && PressAnimation.gameObject.activeInHierarchy)
            {
                StartCoroutine("DisableIfFinished");
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        /// <summary>
        /// Destroy starts this coroutine by its name, so the method has to keep that name. The loop
        /// yields only while layer 0's current state is named "Disappearing"; in any other state
        /// the object is destroyed at once.
        /// </summary>
        public IEnumerator DisableIfFinished()
        {
            var anim = PressAnimation.GetComponent<Animator>();
            while (anim.GetCurrentAnimatorStateInfo(0).IsName("Disappearing"))
            {
                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
