/*
 * Wraps an EventNoExcept over UserReadContext and one TArg argument. Enqueue only queues the event
 * with its argument on the main thread's UserEventQueue, and subscribers run when that queue's
 * TryDispatch supplies the current user.
 */
using System;

namespace Assets.Model.Base.Common.Events
{
    public class UserEvent<TArg>
    {
        private EventNoExcept<Gameplay.UserReadContext, TArg> _event;

        public UserEvent(string tag)
        {
            _event = new EventNoExcept<Gameplay.UserReadContext, TArg>(tag);
        }

        public bool HasSubscribers()
        {
            return _event.HasSubscribers();
        }

        public EventNoExcept<Gameplay.UserReadContext, TArg> Subscribe(Action<Gameplay.UserReadContext, TArg> handler, string tag = null)
        {
            _event.Subscribe(handler, tag);
            return _event; // for aggregation
        }

        public void Unsubscribe(Action<Gameplay.UserReadContext, TArg> handler)
        {
            _event.Unsubscribe(handler);
        }

        public void Enqueue(TArg arg)
        {
            // Without a queue the call is dropped. Equal arguments queued for this event before
            // the next dispatch merge into one call.
            var queue = AppModel.MainThread.UserEventQueue;
            if (queue != null)
            {
                queue.Enqueue(_event, arg);
            }
        }
    }
}
