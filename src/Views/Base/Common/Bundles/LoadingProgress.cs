/*
 * Gives its view a loading context with progress text, a progress value, size text and a flag for
 * showing download progress, which bindings read and loading code fills in.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Bundles
{
    [AddComponentMenu("Braredex/Resources/Loading Progress")]
    public class LoadingProgress : BaseView
    {
        private readonly LoadingContext _loadingContext = new LoadingContext();

        protected override void Awake()
        {
            base.Awake();
            // Assigned only after the base Awake has run.
            Context = _loadingContext;
        }

        public class LoadingContext : SimpleContext
        {
            public readonly StringProperty ProgressText = new StringProperty();
            public readonly FloatProperty Progress = new FloatProperty();
            public readonly StringProperty SizeText = new StringProperty();
            public readonly BoolProperty ShowDownloadinProgress = new BoolProperty();
        }
    }
}
