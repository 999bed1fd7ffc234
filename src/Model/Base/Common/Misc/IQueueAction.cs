using System;

namespace Assets.Model.Base.Common.Misc
{
    // action queue is simlar thing to "Promise", the difference is that queue actions can be executed only one-by-one
    public interface IQueueAction
    {
        // action must inform queue about finish result with onFinished callback params
        void Start(Action<QueueActionStatus> onFinished);
    }
}
