/*
 * Defines the command that starts a hero item craft and handles the user-side resource and
 * material accounting for it. Validate checks the request against static hero data and the user's
 * read state: the recipe, whether a craft already exists, the selected materials and the material
 * stock. PreEdit then works out the price, charges it and removes the chosen materials. It keeps
 * that price in a field that Edit and Undo use later. Edit records the returned craft order and
 * settles any price difference, and Undo gives back the charge and the materials and clears the
 * order.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Common.Errors;
using System.Linq;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
    public class BeginItemCraftCmd : UserEditCmd<BeginItemCraftCmd.Input, CraftOrder>
    {
        /// <summary>
        /// Set in PreEdit and read by Edit and Undo, so it only holds a value after PreEdit has
        /// run.
        /// </summary>
        private Resources _price;

        public BeginItemCraftCmd(int recipeId, Dictionary<int, List<int>> selectedMaterials, Resources missingResources = null, bool instantCraft = false)
        {
            EventCategory = EventCategory.Hero;
            Init("HeroManager.BeginItemCraft", new Input{ RecipeId = recipeId, MaterialGradesByType = selectedMaterials, MissingResources = missingResources, InstantCraft = instantCraft});
        }

        #region Sub Types

        public class Input
        {
            [Json.Json("i")]
            public bool InstantCraft;
            [Json.Json("r")]
            public int RecipeId;
            [Json.Json("m")]
            public Dictionary<int, List<int>> MaterialGradesByType;
            [Json.Json("mr")]
            public Resources MissingResources;
        }

        #endregion

        #region Base Members

        protected override void Validate(UserReadContext user, Input input)
        {
            var recipe = StaticData.Current.HeroData.GetRecipe(input.RecipeId);
            if (recipe == null)
                throw new ClientLogicException(ErrorCode.Hero_Craft_UnknownRecipe, "Unknown recipe");
            if (user.Hero.CraftExists)
                throw new ClientLogicException(ErrorCode.Hero_Craft_AlreadyInProgress, "Craft is already in progress");

            StaticHeroData staticHeroData = StaticData.Current.HeroData;

            // Material type ids and selected material types are the same
            List<int> requiredMaterials = recipe.RequiredMaterials;
            Dictionary<int, List<int>> selectedMaterials = input.MaterialGradesByType;
            // Counts every selected grade across all types, e.g. {5:[1,2], 7:[3]} gives 3.
            int selectedMaterialsCount = selectedMaterials.Values.Sum(v => v.Count);
            // Required [5,5,7] has count 3 and matches the example above, because the counts are
            // equal and both 5 and 7 are keys. A missing key or a different total is rejected.
            if (requiredMaterials.Count != selectedMaterialsCount || requiredMaterials.Any(materialId => !selectedMaterials.ContainsKey(materialId)))
                throw new ClientLogicException(ErrorCode.Hero_Craft_RequiredAndSelectedMaterialsDoNotMatch, "Required and selected materials do not match");

            foreach (int selectedMaterialId in selectedMaterials.Keys)
            {
                var staticType = staticHeroData.GetCraftMaterialType(selectedMaterialId);
                if (staticType == null)
                    throw new ClientLogicException(ErrorCode.Hero_Material_UnknownMaterial, "Unknown material");

                List<int> gradesToRemove = selectedMaterials[selectedMaterialId];
                
                // Each listed grade is checked separately for at least one unit of that type and
                // grade.
                if (gradesToRemove.Any(grade => !user.Hero.HasEnoughMaterials(selectedMaterialId, grade, 1)))
                    throw new  ClientLogicException(ErrorCode.Hero_Material_NotEnough, "Not enough materials");
            }
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            var recipe = StaticData.Current.HeroData.GetRecipe(input.RecipeId);
            _price = input.InstantCraft ? user.Shop.GetInstantPrice(recipe) : user.Shop.GetPrice(recipe);
            // Resources the caller reports as missing are taken off the price, working on a clone
            // so the shop's price object stays unchanged.
            _price = input.MissingResources != null ? _price.Clone().Substract(input.MissingResources) : _price;
            if (!user.Resources.IsEnough(_price))
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "not enought money");


            // The charge and material removal happen before Edit runs, and Undo relies on _price
            // to return the same amount.
            user.Resources.Substract(_price);
            user.Hero.RemoveMaterials(input.MaterialGradesByType);
        }

        protected override void Edit(UserEditContext user, Input input, CraftOrder output)
        {
            user.Hero.AddCraftOrder(output);
            
            // If the returned order's price differs from the amount charged, the difference is
            // added back to the user, e.g. charged 100 with an order price of 80 adds 20.
            if (_price.NotEquals(output.Price))
                user.Resources.Add(_price.Clone().Substract(output.Price));
        }

        protected override bool Undo(UserEditContext user, Input input)
        {
            user.Resources.Add(_price);
            user.Hero.AddMaterials(input.MaterialGradesByType);
            user.Hero.RemoveCraftOrder();
            return false;
        }

        #endregion
    }
}
