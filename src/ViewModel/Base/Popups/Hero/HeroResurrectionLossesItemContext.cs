/*
 * Holds one line of the resurrection-losses popup as a bindable integer loss type and description.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class HeroResurrectionLossesItemContext : Assets.ViewModel.Base.Common.Contextes.SimpleContext
    {
        /// <summary>
        /// Stores the enum as its integer value, so the order of the LossType members fixes the
        /// numbers the view sees.
        /// </summary>
        public readonly IntProperty Type = new IntProperty();
        public readonly StringProperty Description = new StringProperty();
        public HeroResurrectionLossesItemContext(LossType type, string description)
        {
            Set(type, description);
        }
        /// <summary>
        /// The constructor calls this method, and it can be called again to reuse the item.
        /// </summary>
        public void Set(LossType type, string description)
        {
            Type.Set((int)type);
            Description.Set(description);
        }
        public enum LossType
        {
            Experience,
            Durability,
            SkillPoints
        }
    }
}
