/*
 * Holds pricing display data for a technology sale form. Only SetTechResearchItemsPrice writes
 * anything. It reads the scene object's next level, asks the type's saleable info how many tech
 * research items that level requires, and compares this with the user's stock. The result is
 * written identically into both resource contexts.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Localization;
using Assets.ViewModel.Base.Controls;
using System;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Troops;
using Zlib;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Items;

namespace Assets.ViewModel.Base.Forms.TechInfo
{
    public class TechnologySaleInfoContext : SimpleContext
    {
        public readonly ResourcesContext Price = new ResourcesContext();
        public readonly ResourcesContext GoldMoneyPrice = new ResourcesContext();
        public readonly StringProperty ConstructionSeconds = new StringProperty();
        public readonly Property<int?> RequiredUserLevel = new Property<int?>();
        public readonly Property<int> Experience = new Property<int>();


        public TechnologySaleInfoContext()
        {
        }
        public void SetTechResearchItemsPrice(UserReadContext user, SceneObject sceneObject)
        {
            SaleableTypeInfo saleableInfo = sceneObject.Type.SaleableInfo;
            int resLevel = sceneObject.NextLevel;
            // Leaves both prices as they were when the next level is negative or larger than the
            // number of level entries.
            if (resLevel < 0 || resLevel > saleableInfo.LevelInfos.Length)
                return;

            // A count of zero or less means this level needs no research items and takes the else
            // branch.
            int requiredItemsCount = saleableInfo.GetRequiredItemsCountByTypeId(ItemTypeId.TechResearchItem, resLevel);
            if (requiredItemsCount > 0)
            {
                int currentItemsCount = user.Items.GetItemsCount((int)ItemTypeId.TechResearchItem);
                // The flag says whether the user holds enough items. For example, 3 required and 2
                // held gives false, and 3 or more held gives true. Both price contexts get
                // identical arguments.
                Price.SetTechResearchItems(requiredItemsCount, currentItemsCount >= requiredItemsCount, string.Empty);
                GoldMoneyPrice.SetTechResearchItems(requiredItemsCount, currentItemsCount >= requiredItemsCount, string.Empty);
            }
            else
            {
                // When no items are needed, both prices show zero and are marked as covered, so
                // nothing appears as missing.
                Price.SetTechResearchItems(0, true, string.Empty);
                GoldMoneyPrice.SetTechResearchItems(0, true, string.Empty);
            }
        }
    }
}
