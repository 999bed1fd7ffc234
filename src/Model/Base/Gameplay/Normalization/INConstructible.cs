/*
 * Contracts for timed construction: the base interface gives a long ConstructionSeconds, a
 * read-only start time and a settable finish time, both nullable; the derived one adds a type and
 * settable construction info.
 */
using System;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;

namespace Assets.Model.Base.Gameplay.Normalization {
    public interface INConstructible : INSimpleConstructible {
        SceneObjectType Type { get; }
        ConstructionObjInfo ConstructionInfo { get; set; }
    }

    public interface INSimpleConstructible {
        long ConstructionSeconds { get; }
        DateTime? ConstructionStartTime { get; }
        DateTime? ConstructionFinishTime { get; set; }
    }
}
