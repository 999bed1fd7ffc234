/*
 * Handles the end of a resource-mining boost during normalization. The boost is renewed for
 * another period only when auto-renewal is on and its type id is BoostTypeId.ResourcesMoney, and
 * only if the user can pay the price. In every other case the boost is removed from the
 * construction data and the boosts-changed event is enqueued.
 */
using System;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventBoostFinished : NEvent
    {
        private readonly ResourceMiningBoost _miningBoost;

        public NEventBoostFinished(ResourceMiningBoost miningBoost, DateTime time)
            : base(time)
        {
            _miningBoost = miningBoost;
        }

        protected override void PostProcess(UserEditContext user, DateTime fromTime)
        {
            ConstructionData data = user.ConstructionData;

            // The type is looked up by both type id and boost percentage, so the price and period
            // belong to that exact variant of the boost.
            var type = StaticData.GetResourceMiningBoostType(_miningBoost.TypeId, _miningBoost.BoostPercentage);
            if (data.ResourceMiningBoostAutoRenewal && type.BoostTypeId == BoostTypeId.ResourcesMoney)
            {
                if (user.Resources.IsEnough(type.Price))
                {
                    // Renewal extends the existing boost object in place from its old end time.
                    // For example, Period 24 moves Until 24 hours past the previous Until, not
                    // past the current time.
                    _miningBoost.Until += TimeSpan.FromHours(type.Period);
                    user.Resources.Substract(type.Price);
                }
                else
                {
                    // If the user cannot pay, the boost is dropped and auto-renewal is switched
                    // off, so boosts that finish later are removed rather than charged.
                    data.ResourceMiningBoosts.Remove(_miningBoost);
                    data.ResourceMiningBoostAutoRenewal = false;
                    user.Construction.ResourceMiningBoostsChanged.Enqueue();
                }
            }
            else
            {
                data.ResourceMiningBoosts.Remove(_miningBoost);
                user.Construction.ResourceMiningBoostsChanged.Enqueue();
            }
        }
    }
}
