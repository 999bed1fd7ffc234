/*
 * Wraps a parameterless EventNoExcept over UserReadContext so that raising it only queues it on
 * the main thread's UserEventQueue; that queue's TryDispatch later calls the subscribers with the
 * current user.
 */
using System;

namespace Assets.Model.Base.Common.Events
{
    public class UserEvent
    {
        private EventNoExcept<Gameplay.UserReadContext> _event;

        public UserEvent(string tag)
        {
            _event = new EventNoExcept<Gameplay.UserReadContext>(tag);
        }

        public bool HasSubscribers()
        {
            return _event.HasSubscribers();
        }

        public EventNoExcept<Gameplay.UserReadContext> Subscribe(Action<Gameplay.UserReadContext> handler, string tag = null)
        {
            _event.Subscribe(handler, tag);
            return _event; // for aggregation
        }

        public void Unsubscribe(Action<Gameplay.UserReadContext> handler)
        {
            _event.Unsubscribe(handler);
        }

        public void Enqueue()
        {
            var queue = AppModel.MainThread.UserEventQueue;
            // If the main thread has no queue, the event is dropped. Repeated calls before the
            // next dispatch collapse into one, because the queue merges items that wrap the same
            // event instance.
            if (queue != null)
            {
                queue.Enqueue(_event);
            }
        }
    }
}
