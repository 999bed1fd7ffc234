/*
 * Contract for an object that yields stat effects for a given stat, either for troops of one scene
 * object type or for a sector, and hands back its update events through two out lists.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.EntityEffects.Data;

namespace Assets.Model.Base.Gameplay.EntityEffects
{
    /// <summary>
    /// Описывает объект, создающий эффекты для войск и сектора
    /// </summary>
    public interface IEntityEffectsProducer
    {
        IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, SceneObjectType sot);

        IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat);

        void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo);
    }
}
