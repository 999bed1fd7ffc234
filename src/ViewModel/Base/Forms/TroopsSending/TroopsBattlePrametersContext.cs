/*
 * Holds the figures a troop-sending form shows for one payload against one target. Set only stores
 * the target id and map object type. RefreshParameters reads the user's effects and the troop
 * helpers to fill every property, and uses the stored target for the travel time. Set therefore
 * has to come first, or the time is worked out for target 0 and the default map object type.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;

namespace Assets.ViewModel.Base.Forms.TroopsSending
{
    /// <summary>
    /// Battle figures of a set of troops sent to one target: attack, defence and recon power,
    /// resource capacity, troop count and travel time. Set picks the target, RefreshParameters
    /// recomputes the figures from the troops.
    /// </summary>
    public class TroopsBattlePrametersContext : SimpleContext
    {
        public readonly LongProperty Attack = new LongProperty();
        public readonly LongProperty Defense = new LongProperty();
        public readonly LongProperty Intelligence = new LongProperty();
        public readonly StringProperty Capacity = new StringProperty();
        public readonly IntProperty TroopsAmount = new IntProperty();
        public readonly StringProperty Time = new StringProperty();

        private long _targetId;
        private MapObjectTypeId _mapObjectType;

        public void Set(long targetId, MapObjectTypeId mapObjectType)
        {
            _targetId = targetId;
            _mapObjectType = mapObjectType;
        }

        public void RefreshParameters(UserReadContext user, TroopsPayload payload, long ownerId, bool includingBunkerTroops = false)
        {
            // isOwn tells the capacity and time helpers whether the troops belong to the reading
            // user or to another owner.
            var isOwn = ownerId == user.Id;
            var power = user.EntityEffects.CalculateTroopsPower(payload, ownerId);
            Attack.Set(power[TroopsKindId.Attacking]);
            Defense.Set(power[TroopsKindId.Defensive]);
            Intelligence.Set(power[TroopsKindId.Recon]);

            Capacity.Set(Resources.ToShortValueStr(TroopsParametersHelper.GetTotalResCapacity(user, payload, isOwn)));
            // The count adds the hero squad's troops to the payload's own when there is a squad:
            // 120 troops plus a squad of 30 show as 150.
            TroopsAmount.Set(TroopsParametersHelper.GetTotalTroopsAmount(user, payload.Troops)
                + (payload.HeroSquad != null ? TroopsParametersHelper.GetTotalTroopsAmount(user, payload.HeroSquad.Troops) : 0));
            // includingBunkerTroops reaches only the time helper; power, capacity and count ignore
            // it.
            Time.Set(TroopsParametersHelper.GetTroopsTime(user, payload, isOwn, _mapObjectType, _targetId, includingBunkerTroops));
        }
    }
}
