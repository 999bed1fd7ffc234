/*
 * Shows the super hospital summary on the infirmary tab when it holds troops and its resurrection
 * time has not run out. Refresh totals the unit count and gold cost across all lost types and
 * applies the super hospital discount. The normalized refresh toggles visibility and updates the
 * countdown. The click handler opens the wonder form on the super hospital tab, passing the
 * sub-tab index pushed in by the black market form.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Wonder;

namespace Assets.ViewModel.Base.Forms.BlackMarket
{
    public class InfirmaryTabSuperHospitalContext : RefreshableContext
    {
        /// <summary>
        /// Written by BlackMarketContext whenever the infirmary tab rebuilds; read only by
        /// OnMoveToSuperHospitalClick.
        /// </summary>
        public int HospitalSubTabIndex { get; set; }

        public readonly BoolProperty IsSuperHospitalInfoDisplayed = new BoolProperty();
        public readonly IntProperty NumUnitsInSuperHospital = new IntProperty();
        public readonly IntProperty AllUnitsCostWithDiscount = new IntProperty();
        public readonly IntProperty AllUnitsCostNoDiscount = new IntProperty();
        public readonly IntProperty DiscountPercent = new IntProperty();
        public readonly StringProperty Timer = new StringProperty();

        protected override void Initialize(UserReadContext user)
        {
            RefreshOnNormalized(user);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.EnableOnNormalized(user);
            Subscriber.Enable(user.Troops.OnLossesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // When hidden, the totals keep their last values.
            if (!ShouldDisplaySuperHospitalInfo(user))
            {
                return;
            }

            var countInfirmaryUnits = 0;
            var allUnitsCostNoDiscount = 0D;

            foreach (var troop in user.Troops.WonderBattleLosses.TroopsLosses.Losses.CountByType)
            {
                countInfirmaryUnits += (int) troop.Value;
                // Prices the whole count of each type in one call, not per unit.
                allUnitsCostNoDiscount += user.Shop.GetResurrectionPrice(troop.Key, troop.Value).GoldMoney;
            }

            DiscountPercent.Set(user.Troops.GetSuperHospitalDiscount());
            NumUnitsInSuperHospital.Set(countInfirmaryUnits);
            AllUnitsCostNoDiscount.Set((int)allUnitsCostNoDiscount);
            // Discount is applied to the undiscounted total and rounded half away from zero. For
            // example, 1001 gold at 15% gives 850.85, which rounds to 851.
            AllUnitsCostWithDiscount.Set((int)Math.Round((float)allUnitsCostNoDiscount * (1.0 - (DiscountPercent.Value / 100.0)), MidpointRounding.AwayFromZero));
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            IsSuperHospitalInfoDisplayed.Set(ShouldDisplaySuperHospitalInfo(user));
            if (IsSuperHospitalInfoDisplayed.Value)
            {
                Timer.Set(DateFormatHelper.GetDateTimeString(user.Troops.GetSuperHospitalResurrectionTimeLeft(), DateFormatModes.Short));
            }
        }

        public void OnMoveToSuperHospitalClick()
        {
            AppViewModel.Forms.Open(FormType.WonderInfoForm, new WonderInfoContext.State()
            {
                TabToOpen = WonderInfoContext.Tab.SuperHospital,
                SubTabToOpen = HospitalSubTabIndex
            });
        }

        private bool ShouldDisplaySuperHospitalInfo(UserReadContext user)
        {
            // All three must hold: troops present, positive time left, and the resurrection time
            // not yet elapsed.
            return user.Troops.SuperHospitalIsHaveTroops() &&
                   user.Troops.GetSuperHospitalResurrectionTimeLeft().Ticks > 0 &&
                   !user.Troops.IsWonderTroopsLossesResurrectionTimeElapsed();
        }
    }
}
