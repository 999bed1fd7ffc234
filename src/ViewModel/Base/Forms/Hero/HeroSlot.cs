/*
 * Hero equipment slots numbered from 0 (Helmet) to 6 (Weapon).
 */
namespace Assets.ViewModel.Base.Forms.Hero {
    public enum HeroSlot {
        Helmet,
        Bag,
        Armor,
        Gloves,
        Grenades,
        Ammo,
        Weapon
    }
}
