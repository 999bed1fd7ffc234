/*
 * Holds the hero's serialized state and merges a freshly received copy into it, queuing one change
 * event per section that differs and a general OnChanged at the end. Inventory, equipment and
 * materials are compared by content and then replaced as whole objects. Level, experience and
 * state are compared and copied. Energy goes through the hero wrapper's SetEnergy, while skins,
 * skills and the craft factory are handed to UpdatableUtils.Update. CalcHash folds every section
 * into one integer.
 */
using System;
using Assets.Model.Base.Common;



namespace Assets.Model.Base.Gameplay.Hero.Data
{
    public class UserHeroData : IUpdatable<UserHeroData>
    {
        [Json.Json("l")]
        public int Level;
        [Json.Json("en")]
        public double Energy;
        [Json.Json("ep")]
        public int Experience;
        [Json.Json("st")]
        public HeroState State;
        [Json.Json("cf")]
        public HeroCraftFactory CraftFactory;
        [Json.Json("i")]
        public HeroInventory Inventory;
        [Json.Json("e")]
        public HeroEquipment Equipment;
        [Json.Json("k")]
        public HeroSkinData Skins;
        [Json.Json("s")]
        public HeroSkills Skills;
        [Json.Json("m")]
        public HeroMaterials CraftMaterials;

        /// <summary>
        /// Merges done through UpdatableUtils.Update for skins, skills and the craft factory never
        /// set isChanged. The final OnChanged therefore reflects only the sections compared
        /// directly in this method.
        /// </summary>
        public void Update(UserEditContext user, UserHeroData other)
        {
            var isChanged = false;
            // The lists are compared, but the whole Inventory object from the incoming copy is
            // taken over, not just its item list.
            if (UpdatableUtils.IsDifferent(Inventory.HeroItems, other.Inventory.HeroItems))
            {
                Inventory = other.Inventory;
                user.Hero.InventoryChanged.Enqueue();
                isChanged = true;
            }

            if (UpdatableUtils.IsDifferent(Equipment.EquipmentSlots, other.Equipment.EquipmentSlots))
            {
                Equipment = other.Equipment;
                user.Hero.EquipmentChanged.Enqueue();
                isChanged = true;
            }

            UpdatableUtils.Update(user, ref Skins, other.Skins);


            UpdatableUtils.Update(user, ref Skills, other.Skills);

            if (UpdatableUtils.IsDifferent(CraftMaterials.MaterialGradesByType, other.CraftMaterials.MaterialGradesByType))
            {
                CraftMaterials = other.CraftMaterials;
                user.Hero.MaterialsChanged.Enqueue();
                isChanged = true;
            }

            if (Level != other.Level)
            {
                Level = other.Level;
                user.Hero.OnLevelChanged.Enqueue();
                isChanged = true;
            }


            // Energy is not assigned here; the new value is passed to the hero wrapper's SetEnergy
            // together with the user's entity effects. double.Equals treats two NaN values as
            // equal, unlike the != operator.
            if (!Energy.Equals(other.Energy))
            {
                user.Hero.SetEnergy(other.Energy, user.EntityEffects, true);
                isChanged = true;
            }

            if (!Experience.Equals(other.Experience))
            {
                Experience = other.Experience;
                user.Hero.HeroExperienceChanged.Enqueue();
                isChanged = true;
            }


            if (State != other.State)
            {
                State = other.State;
                user.Hero.StatusChanged.Enqueue();
                isChanged = true;
            }
                        

            UpdatableUtils.Update(user, ref CraftFactory, other.CraftFactory);

            if (isChanged)
            {
                user.Hero.OnChanged.Enqueue();
            }
        }

        /// <summary>
        /// Each section is mixed in with a multiply-by-397-then-XOR step, so the result depends on
        /// the order of the lines below. Reordering or adding a line changes every hash. Skins,
        /// skills and the craft factory contribute their own CalcHash; the other sections
        /// contribute GetHashCode.
        /// </summary>
        public int CalcHash()
        {
            // ReSharper disable NonReadonlyMemberInGetHashCode

            var retVal = UpdatableUtils.CalcHash(Inventory.HeroItems, item => item.GetHashCode());
            retVal = (retVal*397) ^ Equipment.GetHashCode();
            retVal = (retVal*397) ^ Skills.CalcHash();
			retVal = (retVal*397) ^ Skins.CalcHash();
            retVal = (retVal*397) ^ CraftFactory.CalcHash();
            retVal = (retVal*397) ^ CraftMaterials.GetHashCode();
            retVal = (retVal*397) ^ Level.GetHashCode();
            retVal = (retVal*397) ^ Energy.GetHashCode();
            retVal = (retVal*397) ^ Experience.GetHashCode();
            retVal = (retVal*397) ^ State.GetHashCode();

            return retVal;

            // ReSharper restore NonReadonlyMemberInGetHashCode
        }
    }
}
