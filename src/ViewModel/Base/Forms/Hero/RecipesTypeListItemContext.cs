/*
 * Fills one recipe-kind row once, at construction. The name and sprite come from the kind's
 * graphics info, and the total and craftable recipe counts are computed for the current hero. It
 * also records whether the first-item quest's recipe belongs to this kind, and the details click
 * opens the recipes form filtered to that kind.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class RecipesTypeListItemContext : SimpleContext
    {
        public readonly StringProperty KindName = new StringProperty();
        public readonly StringProperty SpriteName = new StringProperty();
        public readonly StringProperty AllKindRecipesCount = new StringProperty();
        public readonly StringProperty RecipesReadyToCreateCount = new StringProperty();
        public readonly IntProperty IsReadyForCraft = new IntProperty();
        public readonly BoolProperty ShowWizard = new BoolProperty();

        private readonly HeroItemKindId _heroItemkindId;

        public RecipesTypeListItemContext(HeroItemKindId heroItemkindId, UserReadContext user)
        {
            StaticHeroData.HeroItemKindGraphicsInfo kindGraphicsInfo;
            StaticData.Current.HeroData.HeroItemKindGraphicsById.TryGetValue(heroItemkindId, out kindGraphicsInfo);


            // Without graphics info every property keeps its default and the kind id stays unset,
            // so a later details click opens the form with the default kind.
            if (kindGraphicsInfo == null) return;

            _heroItemkindId = heroItemkindId;

            KindName.Set(kindGraphicsInfo.Name);
            SpriteName.Set(kindGraphicsInfo.Url);

            var recipes = StaticData.Current.HeroData.RecipesByItemKindId[heroItemkindId];

            AllKindRecipesCount.Set(recipes.Count);

            var recipesReadyForCreateCount = 0;
            for (var i = 0; i < recipes.Count; i++)
            {
                // Counts recipes whose materials the hero already has; with 5 recipes of which 2
                // are covered, the row shows 5 and 2.
                if (user.Hero.CheckMaterialsExistenceForRecipe(recipes[i]))
                {
                    recipesReadyForCreateCount++;
                }
            }

            RecipesReadyToCreateCount.Set(recipesReadyForCreateCount);

            // Exposed as 1 or 0 rather than a bool.
            IsReadyForCraft.Set(recipesReadyForCreateCount > 0 ? 1 : 0);

            var quest = user.Quests.GetByPrototype(QuestPrototypeId.CreateFirstHeroItem);
            // When there is no first-item quest or it names no item, -1 is passed as the recipe
            // id; the wizard shows only if a recipe comes back and it affects this kind.
            var wizardRecepie = StaticData.Current.HeroData.GetRecipe(quest != null && quest.QuestHeroItemId != null ? quest.QuestHeroItemId.Value : -1);
            ShowWizard.Set(wizardRecepie != null && wizardRecepie.AffectedItemKind == _heroItemkindId);
        }
        
        public void OnDetailsClick()
        {
            AppViewModel.Forms.Open(FormType.RecipesForm, new RecipesFormContext.State {KindId = _heroItemkindId});
        }
    }
}
