/*
 * Lists the events that can trigger a step, each with a fixed integer. ExplicitCall is 0 and
 * therefore the default value.
 */
namespace Assets.Views.Base.Wizard2
{
    public enum EventType
    {
        ExplicitCall = 0,
        SceneLoaded = 1,
        FormChanged = 2,
        FormsChainChanged = 3,
        PopupChanged = 4,
        MapStateChanged = 5,
        SelectedTroops = 6,
        SceneObjectChanged = 7,
        QuestChanged = 8,
        UnitsChanged = 9,
        ItemChanged = 10,
        TroopsOrderChanged = 11,
        CraftingFinished = 12
    }
}
