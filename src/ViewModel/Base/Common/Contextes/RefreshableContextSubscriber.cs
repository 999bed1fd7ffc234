/*
 * Turns many kinds of events into calls to one markAsDirty callback, passing
 * RefreshableMask.EventOnNormalized for the user's normalization event and
 * RefreshableMask.EventDefault for every other event. Ordinary subscriptions all go through one
 * EventSubscriber and are dropped together by Unsubscribe. The normalization subscription is held
 * separately in a field, so it can be switched on and off on its own and is made at most once at a
 * time. Overloads taking a value or a predicate mark dirty only when the event's arguments match.
 */
using System;
using System.Collections.Generic;

using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Common.Contextes
{
    public class RefreshableContextSubscriber
    {
        private readonly Action<RefreshableMask> _markAsDirty;

        /// <summary>
        /// Built once in the constructor so the same delegate instances are passed on every
        /// subscription; DisableOnNormalized needs the identical instance to unsubscribe.
        /// </summary>
        private readonly Action<UserReadContext> _markAsDirtyOnNormalized;
        private readonly Action _markAsDirtyOnOther;
        private readonly Action<UserReadContext> _markAsDirtyOnOtherWithUser;

        private readonly EventSubscriber _subscriber;
        /// <summary>
        /// The normalization event currently subscribed to; null means no subscription, which
        /// IsOnNormalizedEnabled reports.
        /// </summary>
        private UserEvent _onUserNormalized;

        public RefreshableContextSubscriber(Action<RefreshableMask> markAsDirty)
        {
            if (markAsDirty == null)
            {
                throw new ArgumentNullException("markAsDirty");
            }

            _subscriber = new EventSubscriber();
            _markAsDirty = markAsDirty;

            _markAsDirtyOnNormalized = u => _markAsDirty(RefreshableMask.EventOnNormalized);
            _markAsDirtyOnOther = () => _markAsDirty(RefreshableMask.EventDefault);
            _markAsDirtyOnOtherWithUser = u => _markAsDirty(RefreshableMask.EventDefault);
        }

        public bool IsOnNormalizedEnabled
        {
            get
            {
                return _onUserNormalized != null;
            }
        }

        public void Unsubscribe()
        {
            _subscriber.Unsubscribe();
            DisableOnNormalized();
        }

        /// <summary>
        /// Reads the user through ReadUserOrUseCurrent and disposes the context once subscribed;
        /// does nothing while already enabled.
        /// </summary>
        public void EnableOnNormalized()
        {
            if (_onUserNormalized != null)
                return;

            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                _onUserNormalized = user.Normalization.OnNormalized;
                _onUserNormalized.Subscribe(_markAsDirtyOnNormalized);
            }
        }

        /// <summary>
        /// Same as the overload above but uses the caller's context, which the caller keeps and
        /// disposes.
        /// </summary>
        public void EnableOnNormalized(UserReadContext user)
        {
            if (_onUserNormalized != null)
                return;

            _onUserNormalized = user.Normalization.OnNormalized;
            _onUserNormalized.Subscribe(_markAsDirtyOnNormalized);
        }

        public void DisableOnNormalized()
        {
            if (_onUserNormalized == null)
                return;

            // Removal needs the same cached delegate that was subscribed.
            _onUserNormalized.Unsubscribe(_markAsDirtyOnNormalized);
            _onUserNormalized = null;
        }

        public void Enable(EventNoExcept e)
        {
            _subscriber.Subscribe(e, _markAsDirtyOnOther);
        }

        public void EnableNoAlloc(EventNoExcept e)
        {
            _subscriber.SubscribeNoAlloc(e, _markAsDirtyOnOther);
        }

        /// <summary>
        /// Each call builds a new lambda that ignores the argument and marks dirty with
        /// EventDefault.
        /// </summary>
        public void Enable<TArg0>(EventNoExcept<TArg0> e)
        {
            _subscriber.Subscribe(e, a => _markAsDirtyOnOther());
        }

        public void Enable<TArg0>(EventNoExcept<TArg0> e, TArg0 arg0)
        {
            // Matches through EqualityComparer<TArg0>.Default, so a null arg0 matches a null
            // argument.
            _subscriber.Subscribe(e, a => { if (EqualityComparer<TArg0>.Default.Equals(a, arg0)) _markAsDirtyOnOther(); });
        }

        public void Enable<TArg0>(EventNoExcept<TArg0> e, Func<TArg0, bool> pred)
        {
            _subscriber.Subscribe(e, a => { if (pred(a)) _markAsDirtyOnOther(); });
        }

        public void Enable<TArg0, TArg1>(EventNoExcept<TArg0, TArg1> e)
        {
            _subscriber.Subscribe(e, (a0, a1) => _markAsDirtyOnOther());
        }

        public void Enable<TArg0, TArg1>(EventNoExcept<TArg0, TArg1> e, Func<TArg0, TArg1, bool> pred)
        {
            _subscriber.Subscribe(e, (a0, a1) => { if (pred(a0, a1)) _markAsDirtyOnOther(); });
        }

        /// <summary>
        /// Subscribes by argument type and optional tag rather than through an event object; a null
        /// tag is passed on unchanged.
        /// </summary>
        public void Enable<TArg>(string tag = null)
        {
            _subscriber.Subscribe<TArg>(tag, a => _markAsDirtyOnOther());
        }

        public void Enable<TArg>(Func<TArg, bool> pred, string tag = null)
        {
            _subscriber.Subscribe<TArg>(tag, a => { if (pred(a)) _markAsDirtyOnOther(); });
        }

        public void Enable(UserEvent e)
        {
            _subscriber.Subscribe(e, _markAsDirtyOnOtherWithUser);
        }

        public void EnableNoAlloc(UserEvent e)
        {
            _subscriber.SubscribeNoAlloc(e, _markAsDirtyOnOtherWithUser);
        }

        public void Enable<TArg>(UserEvent<TArg> e)
        {
            _subscriber.Subscribe(e, (u, a) => _markAsDirtyOnOther());
        }

        public void Enable<TArg>(UserEvent<TArg> e, TArg arg)
        {
            _subscriber.Subscribe(e, (u, a) => { if (EqualityComparer<TArg>.Default.Equals(a, arg)) _markAsDirtyOnOther(); });
        }

        public void Enable<TArg>(UserEvent<TArg> e, Func<TArg, bool> pred)
        {
            _subscriber.Subscribe(e, (u, a) => { if (pred(a)) _markAsDirtyOnOther(); });
        }

        /// <summary>
        /// The predicate also receives the user context that the event passes.
        /// </summary>
        public void Enable<TArg>(UserEvent<TArg> e, Func<UserReadContext, TArg, bool> pred)
        {
            _subscriber.Subscribe(e, (u, a) => { if (pred(u, a)) _markAsDirtyOnOther(); });
        }
    }
}
