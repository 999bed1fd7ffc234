/*
 * Adds to BoostUpdater a finder for a model reference and the subscriber it was built with.
 * ModelRef returns the finder's current object, or null while no finder is assigned.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.Boost
{
    public abstract class BoostUpdater<TModelRef> : BoostUpdater where TModelRef : class, IUpdatable<TModelRef>
    {
        public ObjectFinderBase<TModelRef> ObjectFinder;

        protected BoostUpdater(BoostContext context, TModelRef modelRef, RefreshableContextSubscriber subscriber) : base(context)
        {
            Subscriber = subscriber;
        }

        public TModelRef ModelRef
        {
            get { return ObjectFinder == null ? null : ObjectFinder.GetCorrespondingObject(); }
        }

        protected RefreshableContextSubscriber Subscriber { get; private set; }
    }
}
