/*
 * Holds string properties for attack, intelligence and trading squad amounts and subscribes to
 * unit state change events. Refresh leaves the properties untouched.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Units;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;

    public class GlobalMapSquadAmountContext : RefreshableContext
    {
        public GlobalMapSquadAmountContext()
        {
        }

        public readonly StringProperty AttackStringPropertyAmount = new StringProperty();
        public readonly StringProperty IntelligenceSquadAmount = new StringProperty();
        public readonly StringProperty TradingSquadAmount = new StringProperty();

        protected override void Subscribe(UserReadContext user)
        {
            // No filter is passed, so the subscription covers every unit, not just a single one.
            base.Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
        }
    }
}
