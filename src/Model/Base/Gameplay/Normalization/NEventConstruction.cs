/*
 * Base event for a finished construction: at its finish time it raises the object's level by one,
 * clears the start and finish times, and enqueues the finished and level-changed events. The
 * building and technology events call it for the normal upgrade path.
 */
using System;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;

namespace Assets.Model.Base.Gameplay.Normalization
{
	public class NEventConstruction : NEvent
	{
        protected readonly INConstructible Obj;

        public NEventConstruction(INConstructible obj, DateTime finishTime) : base(finishTime)
        {
            Obj = obj;
        }

	    protected override void PostProcess(UserEditContext cx, DateTime fromTime)
	    {
            Obj.ConstructionInfo.Level++;
	        Obj.ConstructionInfo.ConstructionStartTime = null;
            Obj.ConstructionInfo.ConstructionFinishTime = null;
	        // Both events are enqueued only after every field is updated, so listeners see the new
	        // level and the cleared times together.
	        Obj.ConstructionInfo.Constructable.OnConstructionFinished.Enqueue();
            Obj.ConstructionInfo.Constructable.OnLevelChanged.Enqueue();
	    }
	}
}
