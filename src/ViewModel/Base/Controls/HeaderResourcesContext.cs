/*
 * Drives the resources header. On every user normalization it copies the user's resources into
 * Resources and calculates how full each of four limited resources is. It also shows the biochip
 * count and the counts of three item types. RefreshFake fills in fixed sample amounts instead of
 * user data. IsExtended toggles an expanded view and is reset to collapsed whenever the context is
 * enabled, and the other click handlers open the bank form and the resources info popup.
 */
#region

using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

#endregion

namespace Assets.ViewModel.Base.Controls
{
    public class HeaderResourcesContext : RefreshableContext
    {
        #region Constants and Fields

        public readonly ResourcesContext Resources = new ResourcesContext();

        public readonly DoubleProperty TitaniteFilled = new DoubleProperty();
        public readonly DoubleProperty UraniumFilled = new DoubleProperty();
        public readonly DoubleProperty CreditsFilled = new DoubleProperty();
        public readonly DoubleProperty SilverFilled = new DoubleProperty();

        public readonly BoolProperty IsExtended = new BoolProperty();

        public readonly IntProperty BiochipsCount = new IntProperty();

        #endregion

        #region Methods

        /// <summary>
        /// Each time the header is enabled, it starts out collapsed.
        /// </summary>
        protected override void OnEnabled()
        {
            IsExtended.Set(false);
        }


        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.EnableOnNormalized(user);
        }


        protected override void RefreshFake()
        {
            // Fixed sample amounts only. The fill ratios, biochips and item counts are not touched
            // here.
            Resources.Set(new Resources(15123, 322341, 1234, 12, 0, 0, 0), string.Empty, null, null);
        }


        protected override void Refresh(UserReadContext user)
        {
            Resources resources = user.Resources.Raw;
            Resources resourcesLimits = user.Resources.ResourcesLimit;

            Resources.Set(resources, string.Empty, null, user);

            // Each fill ratio is the amount divided by its limit. For example, 7500 titanite with
            // a 10000 limit gives 0.75.
            TitaniteFilled.Set(resources.Titanite / resourcesLimits.Titanite);
            UraniumFilled.Set(resources.Uranium / resourcesLimits.Uranium);
            CreditsFilled.Set(resources.Money / resourcesLimits.Money);
            SilverFilled.Set(resources.Silver / resourcesLimits.Silver);

            // Here IsEnough is true only while an amount is below its limit. For example, a ratio
            // of 0.75 gives true and 1.0 gives false, which overrides whatever Resources.Set put
            // there.
            Resources.Titanite.IsEnough.Set(TitaniteFilled < 1);
            Resources.Uranium.IsEnough.Set(UraniumFilled < 1);
            Resources.Money.IsEnough.Set(CreditsFilled < 1);
            Resources.Silver.IsEnough.Set(SilverFilled < 1);

            // The cast drops any fractional part of the biochip amount.
            BiochipsCount.Set((int)resources.Biochips);

            // Counts of construction, unit upgrade and tech research items are read from the
            // user's items by type id.
            Resources.SetConstructionItems(user.Items.GetItemsCount((int)ItemTypeId.ConstractionItem), true, string.Empty);
            Resources.SetUpgradableUnitItems(user.Items.GetItemsCount((int)ItemTypeId.UnitUpgradeItem), true, string.Empty);
            Resources.SetTechResearchItems(user.Items.GetItemsCount((int)ItemTypeId.TechResearchItem), true, string.Empty);
        }

        #endregion

        #region Mehods called from View(xml)

        public void OnExtend()
        {
            // Toggles between collapsed and expanded; OnEnabled resets it to collapsed.
            IsExtended.Set(!IsExtended);
        }

        public void OnBank()
        {
            AppViewModel.Forms.Open(FormType.BankFormTDR, null);
        }


        public void OnClickOpenUserResourcesInfoPopup()
        {
            AppViewModel.Popups.Open(PopupType.UserResourcesInfoPopup, null);
        }
        #endregion
    }
}
