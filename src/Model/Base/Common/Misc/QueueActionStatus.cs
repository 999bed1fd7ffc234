using System;

namespace Assets.Model.Base.Common.Misc
{
    /// <summary>
    /// Serializable, so reordering the members changes the stored and sent values.
    /// </summary>
    [Serializable]
    public enum QueueActionStatus
    {
        // means that job is done. now next action can be executed
        Finish,
        // the same as Fail, but the action will start to execute again
        ShouldRestart,

        // the queue will assume that everything is fine, and will execute next action in the list
        FailHandeled,

        // suddenly action is failed. stop the queue immedeately
        Fail,

        // empty action queue
        Empty
    }
}
