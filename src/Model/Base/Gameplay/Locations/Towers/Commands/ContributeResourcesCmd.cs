/*
 * Sends a resource contribution for a location and applies it to the user's resources before the
 * server answers, with Undo reversing exactly those steps. When both the missing amounts and their
 * price are given, the price is paid and the missing amounts added first, so the contribution is
 * then taken from a balance that covers it. The server input carries the location, the
 * contribution and the missing amounts, but not the price.
 */
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Towers.Commands
{
    /// <summary>
    /// Contributes resources to a tower's upgrade. Resources the user lacks are bought at
    /// resourcesPrice, so they are added before the contribution is taken.
    /// </summary>
    public class ContributeResourcesCmd : UserEditCmd<ContributeResourcesCmd.Input, Void>
    {
        private readonly Resources _contribution;
        private readonly Resources _missingResources;
        private readonly Resources _resourcesPrice;

        public ContributeResourcesCmd(long locationId, Resources contribution, Resources missingResources = null, Resources resourcesPrice = null)
        {
            _contribution = contribution;
            _missingResources = missingResources;
            _resourcesPrice = resourcesPrice;
            Init("ContributeResources", new Input { LocationId = locationId, Resources = contribution, MissingResources = missingResources });
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            // Both must be set; with only one of them nothing is bought and only the contribution
            // is taken.
            if (_missingResources != null && _resourcesPrice != null)
            {
                user.Resources.Substract(_resourcesPrice);
                user.Resources.Add(_missingResources);
            }
            user.Resources.Substract(_contribution);
        }

        /// <summary>
        /// Undoes PreEdit in reverse order: the contribution comes back first, then the bought
        /// amounts are removed and the price returned.
        /// </summary>
        protected override bool Undo(UserEditContext user, Input input)
        {
            user.Resources.Add(_contribution);
            if (_missingResources != null && _resourcesPrice != null)
            {
                user.Resources.Substract(_missingResources);
                user.Resources.Add(_resourcesPrice);
            }
            return false;
        }

        public class Input
        {
            [JsonAttribute("i")]
            public long LocationId;

            [JsonAttribute("r")]
            public Resources Resources;

            [JsonAttribute("m")]
            public Resources MissingResources;
        }
    }
}
