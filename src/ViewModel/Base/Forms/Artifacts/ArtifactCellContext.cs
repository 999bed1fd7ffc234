/*
 * Holds the view-model state for one artifact slot. Observable properties describe what the slot
 * shows, and the Fill methods reset or populate them from a scene object, an object type or
 * nothing. Click and drag events are forwarded to callbacks set by the caller, together with the
 * slot index. The drag callbacks are wired only once OnEnabled has run, because that is where
 * IsDragging gets its change handler.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;
using System.Linq;
using Assets.Model.Base.Gameplay.Common.SceneObjects;

namespace Assets.ViewModel.Base.Forms.Artifacts
{
    public class ArtifactCellContext : SimpleContext
    {
        /// <summary>
        /// Slot index passed to every callback; it stays -1 when the parameterless constructor is
        /// used.
        /// </summary>
        private readonly int _idx = -1;

        public Action<int> OnClickAction;
        public readonly BoolProperty IsActive = new BoolProperty(false);
        public readonly BoolProperty IsInRepository = new BoolProperty(false);
        public readonly BoolProperty IsDragging = new BoolProperty(false);
        public readonly BoolProperty IsLocked = new BoolProperty(false);
        public readonly BoolProperty IsHighlighted = new BoolProperty(false);
        public readonly StringProperty ImageUrl = new StringProperty(string.Empty);
        public readonly IntProperty ArtifactTypeId = new IntProperty(0);
        public readonly DoubleProperty TimeLeft = new DoubleProperty(0d);
        public readonly BoolProperty IsArtifactPresent = new BoolProperty(false);
        public readonly BoolProperty TimerActive = new BoolProperty(false);

        public ArtifactCellContext()
        {
        }

        public ArtifactCellContext(int idx)
        {
            _idx = idx;
        }

        protected override void OnEnabled()
        {
            base.OnEnabled();
            // Each change of the drag flag runs OnArtifactDragging, which turns the new value into
            // a start or an end callback.
            IsDragging.OnChange += OnArtifactDragging;
        }

        public Action<int> OnDragStartAction;
        public Action<int> OnDragEndAction;

        /// <summary>
        /// Clears every display property so a reused cell shows nothing from its previous artifact;
        /// only the lock flag comes from the caller.
        /// </summary>
        public void FillCellAsEmpty(bool isLocked)
        {
            IsLocked.Set(isLocked);
            IsArtifactPresent.Set(false);
            ImageUrl.Set(string.Empty);
            TimeLeft.Set(0);
            TimerActive.Set(false);
            ArtifactTypeId.Set(0);
            IsHighlighted.Set(false);
        }
        /// <summary>
        /// Does the same reset as FillCellAsEmpty, except that ArtifactTypeId keeps the given kind
        /// and the cell is highlighted.
        /// </summary>
        public void FillCellAsEmptyActive(bool isLocked, ArtifactKindId kind)
        {
            IsLocked.Set(isLocked);
            IsArtifactPresent.Set(false);
            ImageUrl.Set(string.Empty);
            TimeLeft.Set(0);
            TimerActive.Set(false);
            ArtifactTypeId.Set((int)kind);
            IsHighlighted.Set(true);
        }
        public void FillCell(SceneObject artifact)
        {
            if (artifact != null)
            {
                // Image and kind come from static type data. If the type, its graphics or its
                // artifact info is missing, those properties keep whatever they held before.
                var AddInObjectType = StaticData.GetObjectType(artifact.TypeId);

                if (AddInObjectType != null)
                {
                    var graphicsInfo = AddInObjectType.GraphicsInfo;

                    if (graphicsInfo != null)
                    {
                        // Uses the frame of the first level entry; First throws if LevelDictionary
                        // is empty.
                        ImageUrl.Set(graphicsInfo.LevelDictionary.First().Value.FrameName);
                    }

                    var artifactSot = AddInObjectType.ArtifactInfo;

                    if (artifactSot != null)
                    {
                        ArtifactTypeId.Set((int)artifactSot.KindId);
                    }
                }

                // A remaining construction time takes precedence and is shown as a running timer
                // in seconds. Otherwise the lifetime is shown as a static value: DaysToLive 2
                // gives 172800 seconds with TimerActive false. With neither value, TimeLeft is
                // left unchanged.
                if (artifact.ConstructionInfo.LeftTime != null)
                {
                    TimeLeft.Set(artifact.ConstructionInfo.LeftTime.Value.TotalSeconds);
                    TimerActive.Set(true);
                }
                else
                {
                    var artifactInfo = artifact.ArtifactInfo;
                    
                    if(artifactInfo != null)
                    {
                        var timeLeft = TimeSpan.FromDays(artifactInfo.DaysToLive).TotalSeconds;
                        TimeLeft.Set(timeLeft);
                        TimerActive.Set(false);
                    }                    
                }

                IsHighlighted.Set(true);
                IsLocked.Set(false);
                IsArtifactPresent.Set(true);
            }
            else
            {
                // A null artifact yields an empty, unlocked cell.
                FillCellAsEmpty(false);
            }            
        }

        /// <summary>
        /// Unlike the SceneObject overload, this sets only ImageUrl and ArtifactTypeId. Lock,
        /// presence, timer and highlight keep their current values, and a null type empties the
        /// cell.
        /// </summary>
        public void FillCell(SceneObjectType artifactSot)
        {
            if (artifactSot != null)
            {
                var graphicsInfo = artifactSot.GraphicsInfo;

                if (graphicsInfo != null)
                {
                    ImageUrl.Set(graphicsInfo.LevelDictionary.First().Value.FrameName);
                }
                
                var artifactInfo = artifactSot.ArtifactInfo;

                if (artifactInfo != null)
                {
                    ArtifactTypeId.Set((int)artifactInfo.KindId);
                }
            }
            else
            {
                FillCellAsEmpty(false);
            }
        }
        
        public void OnArtifactClicked()
        {
            UnityEngine.Debug.Log("Some artifact with idx " + _idx + " clicked");

            if (OnClickAction != null)
            {
                OnClickAction(_idx);
            }
        }

        public void OnArtifactDragging()
        {
            // Reads the current flag: true reports a drag start and false a drag end, each with
            // this cell's index.
            var isDragging = (bool)IsDragging.GetRawValue();

            if (isDragging && OnDragStartAction != null)
            {
                OnDragStartAction(_idx);
            }

            if (!isDragging && OnDragEndAction != null)
            {
                OnDragEndAction(_idx);
            }
        }
    }
}
