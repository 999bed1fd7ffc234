/*
 * Binds a view to a SectorBuildingContext and keeps a details component that matches the context's
 * type. When the type changes, the old details are destroyed and a new one is instantiated from
 * ParentView's template list, indexed by the type's numeric value. The view subscribes to the
 * context's inner variable so that every change reruns UpdateView. It resubscribes on each update,
 * so only one variable is watched at a time. Subclasses get OnDetailsRemoving and OnDetailsAdded
 * hooks around these swaps.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    //------------------------------------------------------------------
    public class SectorBuildingDetailsView : SectorBuildingDataContext
    //------------------------------------------------------------------
    {
        /// <summary>
        /// Set only by OnContextChanged and cleared in OnDestroy.
        /// </summary>
        public SectorBuildingContext BaseContext { get; private set; }

        public bool IgnoreViewUpdating;

        protected SectorBuildingInfoContext Context 
        { 
            get
            {
                return BaseContext == null ? null : BaseContext.Context.Value;
            }
        }

        public SectorBuildingDetailsComponent Details;

        /// <summary>
        /// True when Details was assigned before Awake, so that the first UpdateView reports it
        /// through OnDetailsAdded exactly once.
        /// </summary>
        bool _detailsIsStatic;

        /// <summary>
        /// Starts null, so the first update with a non-null type counts as a type change and
        /// rebuilds Details, including one assigned in the scene.
        /// </summary>
        SectorBuildingContext.SectorBuildingContextType? _contextType;
        VariableContext _prevContext;

        protected virtual void Awake()
        {
            _detailsIsStatic = Details != null;
        }

        /// <summary>
        /// BaseContext is cleared first so that the resubscribe call only unsubscribes and then
        /// returns.
        /// </summary>
        protected virtual void OnDestroy()
        {
            BaseContext = null;
            ResubscribeVariableContext();
        }

        /// <summary>
        /// Sealed so that subclasses react through UpdateView instead.
        /// </summary>
        protected sealed override void OnContextChanged()
        {
            BaseContext = base.Context as SectorBuildingContext;
            UpdateView();
        }

        protected override void OnParentViewChanged()
        {
            UpdateDetailsDragCamera();
        }

        protected void UpdateDetailsDragCamera()
        {
            if (Details != null)
            {
                Details.UpdateDragCamera(ParentView.SectorDragCamera);
            }
        }

        /// <summary>
        /// The old component is captured before the update so that a replacement can be detected.
        /// OnDetailsAdded fires when a new non-null Details replaced the old one, or on the first
        /// pass for a scene-assigned one. With IgnoreViewUpdating set, no details are rebuilt and
        /// no subscription is made.
        /// </summary>
        protected virtual void UpdateView()
        {
            ResubscribeVariableContext();

            var component = Details;

            if (!IgnoreViewUpdating)
            {
                UpdateDetailsView();
            }

            if (_detailsIsStatic || (Details != null && component != Details))
            {
                _detailsIsStatic = false;

                OnDetailsAdded();
            }
        }

        /// <summary>
        /// Removing the previous handler first keeps repeated calls from stacking UpdateView
        /// subscriptions.
        /// </summary>
        void ResubscribeVariableContext()
        {
            if (_prevContext != null)
            {
                _prevContext.OnChange -= UpdateView;
                _prevContext = null;
            }

            if (IgnoreViewUpdating || BaseContext == null || BaseContext.Context == null) return;

            _prevContext = BaseContext.Context;
            _prevContext.OnChange += UpdateView;
        }

        /// <summary>
        /// Nothing happens until both the building context and its inner value exist.
        /// </summary>
        void UpdateDetailsView()
        {
            if (BaseContext == null || BaseContext.Context.Value == null) return;

            // Details are not of the correct type, so clear them and generate based on context
            if (BaseContext.ContextType != _contextType)
            {
                if (Details != null)
                {
                    OnDetailsRemoving();
                    Destroy(Details.gameObject);
                }
                Details = null;
                ResetBindingsCache();

                // The type is recorded before the template checks, so a failed lookup is not
                // retried until the type changes again.
                _contextType = BaseContext.ContextType;

                if (ParentView == null) return;
                var buildingDetailsTemplates = ParentView.BuildingDetailsTemplates;
                if (buildingDetailsTemplates == null || buildingDetailsTemplates.Count == 0)
                {
                    Debug.LogWarning("Sector Building templates not initialized");
                    return;
                }

                // For example, type value 2 uses template index 2; with only two templates it is
                // out of range, so a warning is logged and no details are created.
                int iContextType = (int)_contextType.Value;
                if (iContextType < 0 || iContextType >= buildingDetailsTemplates.Count)
                {
                    Debug.LogWarning("SBV: Current context's type id is out of range");
                    return;
                }

                var template = ParentView.BuildingDetailsTemplates[iContextType];
                var instance = NGUITools.AddChild(gameObject, template);

                if (instance == null)
                {
                    Debug.LogError("SBV: Failed to instantiate details component");
                    return;
                }

                Details = instance.GetComponent<SectorBuildingDetailsComponent>();
            }



            // Runs on every update, even without a type change, so Details always follows the
            // current inner context.
            if (Details != null)
            {
                Details.SetContext(Context);
            }

            UpdateDetailsDragCamera();
            ResetBindingsCache();
        }

        protected virtual void OnDetailsRemoving()
        {

        }

        protected virtual void OnDetailsAdded()
        {

        }
    }
}
