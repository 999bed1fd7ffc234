/*
 * Holds one display context per game resource and fills them from a Resources value, optionally
 * marking each one as enough or short against a second Resources value of missing amounts. Set
 * writes eight of the twelve contexts. ConstructionBlocks, ConstructionItems, UpgradableUnitItems
 * and TechResearchItems are filled only through their own setters. The IsHideEmpty setter pushes
 * one flag down to every child, and IsVisible combines the children's visibility into one answer
 * that Visible stores after the children have changed.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls
{
    /// <summary>
    /// Panel of per-resource display contexts; Visible mirrors whether any of them is currently
    /// visible and is refreshed by Set and each of the single-resource setters.
    /// </summary>
    public class ResourcesContext : SimpleContext
    {
        /// <summary>
        /// Last Resources passed to Set, including null. Set stores it before any child is updated.
        /// </summary>
        public Resources Resources;
        public readonly ResourceContext Money = new ResourceContext(true);
        public readonly ResourceContext Uranium = new ResourceContext(true);
        public readonly ResourceContext Titanite = new ResourceContext(true);
        public readonly ResourceContext GoldMoney = new ResourceContext(true);
        public readonly ResourceContext ProtoCrystals = new ResourceContext(true);
        public readonly ResourceContext SkillPoints = new ResourceContext(true);
        public readonly ResourceContext Biochips = new ResourceContext(true);
        public readonly ResourceContext ConstructionItems = new ResourceContext(true);
        public readonly ResourceContext ConstructionBlocks = new ResourceContext(true);
        public readonly ResourceContext UpgradableUnitItems = new ResourceContext(true);
        public readonly ResourceContext Silver = new ResourceContext(true);
        public readonly ResourceContext TechResearchItems = new ResourceContext(true);
        public readonly BoolProperty Visible = new BoolProperty(true);
        
        private bool _isHideEmpty = true;
        /// <summary>
        /// Setting this copies the flag into all twelve child contexts. Reading it returns only the
        /// stored flag, so a child changed directly afterwards can differ from it.
        /// </summary>
        public bool IsHideEmpty
        {
            get { return _isHideEmpty; }
            set
            {
                _isHideEmpty = value;

                Money.IsHideEmpty = _isHideEmpty;
                Uranium.IsHideEmpty = _isHideEmpty;
                Titanite.IsHideEmpty = _isHideEmpty;
                GoldMoney.IsHideEmpty= _isHideEmpty;
                ProtoCrystals.IsHideEmpty= _isHideEmpty;
                SkillPoints.IsHideEmpty= _isHideEmpty;
                Biochips.IsHideEmpty= _isHideEmpty;
                ConstructionItems.IsHideEmpty= _isHideEmpty;
                ConstructionBlocks.IsHideEmpty= _isHideEmpty;
                UpgradableUnitItems.IsHideEmpty= _isHideEmpty;
                Silver.IsHideEmpty= _isHideEmpty;
                TechResearchItems.IsHideEmpty = _isHideEmpty;
            }
        }

        public bool IsVisible 
        {
            get 
            { 
                // True as soon as any one of the twelve children is visible, and false only when
                // all of them are hidden.
                return (Money.IsVisible ||
                        Uranium.IsVisible ||
                        Titanite.IsVisible ||
                        GoldMoney.IsVisible ||
                        ProtoCrystals.IsVisible ||
                        SkillPoints.IsVisible ||
                        Biochips.IsVisible ||
                        ConstructionItems.IsVisible ||
                        ConstructionBlocks.IsVisible ||
                        UpgradableUnitItems.IsVisible ||
                        Silver.IsVisible ||
                        TechResearchItems.IsVisible);
            }
        }
        
        /// <summary>
        /// postValue reaches every child that Set writes. missingResources decides the enough flag
        /// for each resource, and userCtx is not read here.
        /// </summary>
        public void Set(Resources resources, string postValue = "", Resources missingResources = null, UserReadContext userCtx = null)
        {
            Resources = resources;

            // With no resources, the eight contexts Set handles drop to zero and are marked not
            // enough. The four item counters keep whatever their setters last gave them.
            if (resources == null)
            {
                Money.SetValue(0,false, postValue);
                Uranium.SetValue(0, false, postValue);
                Titanite.SetValue(0, false, postValue);
                // GoldMoney, ProtoCrystals, SkillPoints and Biochips pass false as a fourth
                // argument throughout Set. The other resources leave that argument at its default.
                GoldMoney.SetValue(0, false, postValue, false);
                ProtoCrystals.SetValue(0, false, postValue, false);
                SkillPoints.SetValue(0, false, postValue, false);
                Biochips.SetValue(0, false, postValue, false);
                Silver.SetValue(0,false,postValue);
            }
            else if (missingResources == null)
            {
                // Without missing amounts every value is marked enough. SkillPoints is not written
                // on this path, so it keeps its previous value.
                Money.SetValue(resources.Money, true, postValue);
                Uranium.SetValue(resources.Uranium, true, postValue);
                Titanite.SetValue(resources.Titanite, true, postValue);
                GoldMoney.SetValue(resources.GoldMoney, true, postValue, false);
                // ProtoCrystals is fed from the BlackCrystals amount.
                ProtoCrystals.SetValue(resources.BlackCrystals, true, postValue, false);
                Biochips.SetValue(resources.Biochips, true, postValue, false);
                Silver.SetValue(resources.Silver, true, postValue);
            }
            else
            {
                // A resource counts as enough when none of it is missing. A missing Money of 0
                // gives true, and a missing Money of 250 gives false, while the owned amount is
                // still shown either way.
                Money.SetValue(resources.Money,
             missingResources.Money <= 0,
             postValue);

                Uranium.SetValue(resources.Uranium,
                    missingResources.Uranium <= 0,
                    postValue);

                Titanite.SetValue(resources.Titanite,
                    missingResources.Titanite <= 0,
                    postValue);

                GoldMoney.SetValue(resources.GoldMoney,
                    missingResources.GoldMoney <= 0,
                    postValue,
                    false);

                Biochips.SetValue(resources.Biochips,
                    missingResources.Biochips <= 0,
                    postValue,
                    false);

                ProtoCrystals.SetValue(resources.BlackCrystals,
                    missingResources.BlackCrystals <= 0,
                    postValue,
                    false);

                // On this path SkillPoints is always shown as zero and not enough, whatever the
                // two Resources hold.
                SkillPoints.SetValue(0,
                    false,
                    postValue,
                    false);
                
                Silver.SetValue(resources.Silver,
                    missingResources.Silver <= 0,
                    postValue);
            }

            // Must run after every child is updated, since IsVisible reads their current state.
            Visible.Set(IsVisible);
        }

        /// <summary>
        /// Like the other setters this one refreshes Visible, so a change here shows at once.
        /// </summary>
        public void SetConstructionBlocks(double quantity, bool isEnough, string postValue = "")
        {
            ConstructionBlocks.SetValue(quantity, isEnough, postValue);
            Visible.Set(IsVisible);
        }

        /// <summary>
        /// Follows the same pattern as SetConstructionBlocks, for the construction item counter.
        /// </summary>
        public void SetConstructionItems(double quantity, bool isEnough, string postValue ="")
        {
            ConstructionItems.SetValue(quantity, isEnough, postValue);
            Visible.Set(IsVisible);
        }

        public void SetUpgradableUnitItems(double quantity, bool isEnough, string postValue = "")
        {
            UpgradableUnitItems.SetValue(quantity, isEnough, postValue);
            Visible.Set(IsVisible);
        }

        public void SetTechResearchItems(double quantity, bool isEnough, string postValue = "")
        {
            TechResearchItems.SetValue(quantity, isEnough, postValue);
            Visible.Set(IsVisible);
        }
    }
}
