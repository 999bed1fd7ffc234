/*
 * Builds the recipe tab's list with one row per hero item kind from static recipe data. It
 * rebuilds the list whenever the hero's materials change, because each row's craftable count
 * depends on them.
 */
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class RecipesTabContext : RefreshableContext
    {
        public readonly Collection<RecipesTypeListItemContext> RecipesList = new Collection<RecipesTypeListItemContext>();

        public RecipesTabContext() {}

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Hero.MaterialsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            var recipes = StaticData.Current.HeroData.RecipesByItemKindId.OrderByDescending(pair => pair.Key);

            // Kinds are taken in descending kind id order, and a kind with no recipes gets null
            // from the factory instead of a row.
            RecipesList.Set(recipes, pair => pair.Value.Count > 0 ? new RecipesTypeListItemContext(pair.Key, user) : null);
        }
    }
}
