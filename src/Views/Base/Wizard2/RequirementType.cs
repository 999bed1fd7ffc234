/*
 * Lists the kinds of requirement that can be checked, each with a fixed integer; HasOpenedForm is
 * 0 and the default.
 */
namespace Assets.Views.Base.Wizard2
{
    public enum RequirementType
    {
        HasOpenedForm = 0,
        HasWizard = 1,
        HasQuest = 2,
        HasItem = 3,
        HasMovingUnit = 4,
        HasTroops = 5,
        HasSceneObject = 6,
        HasTroopsOrder = 7,
        HasCraftingOrder = 8
    }
}
