/*
 * Fills the observable fields that describe one unit type on the unit info form. Set branches on
 * whether the type carries BuildingInfo. Types without it are treated as troops: their kind and
 * group are mapped to icon indices, and the open-tech button flag comes from the tech level. Types
 * with it are treated as robots, and their id and level come from the user's bought object of that
 * type. Both paths then set the description, the localized group name, the level-1 icon frame, and
 * a bundle-image flag from the troop id category.
 */
using UnityEngine;

using Assets.Model.Base.Common.Misc;

using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

using Assets.Model.Base.Gameplay.Common.SceneObjects;

using Assets.ViewModel.Base.Common.Contextes.Core;

using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Troops;

namespace Assets.ViewModel.Base.Forms.UnitInfo
{
    public class UnitDescriptionContext : Assets.ViewModel.Base.Common.Contextes.SimpleContext
    {
        public readonly IntProperty IconIndex = new IntProperty();

        public readonly IntProperty GroupIconIndex = new IntProperty();

        public readonly StringProperty FullDescription = new StringProperty();

        public readonly StringProperty TroopType = new StringProperty();

        public readonly StringProperty AnimationPrefabPath = new StringProperty();

        public readonly StringProperty Avatar = new StringProperty();

        public readonly BoolProperty ShowOpenTechButton = new BoolProperty();
        
        public readonly IntProperty CurrentId = new IntProperty();

        public readonly IntProperty RobotId = new IntProperty();

        public readonly IntProperty RobotLevel = new IntProperty();

        public readonly Property<SceneObjectType> TroopObjectType = new Property<SceneObjectType>();

        public readonly BoolProperty IsRobot = new BoolProperty();

        public readonly StringProperty IconUrl = new StringProperty();

        public readonly BoolProperty IsBundleImage = new BoolProperty();

        #region fields        
        /// <summary>
        /// Technology type handed to the most recent Set call.
        /// </summary>
        private SceneObjectType _techType;       
        #endregion

        /// <summary>
        /// Expects TroopsInfo to be non-null whenever BuildingInfo is null, because that branch
        /// reads it directly. Properties a branch does not touch keep the values from an earlier
        /// Set call, since nothing is reset first.
        /// </summary>
        public void Set(UserReadContext user, SceneObjectType type, int? techLevel, SceneObjectType techType)
        {           
            _techType = techType;            
            TroopsGroupId groupId;
            if (type.BuildingInfo == null)
            {
                IsRobot.Set(value: false);

                groupId = type.TroopsInfo.GroupId;
                TroopsKindId kindId = type.TroopsInfo.KindId;
                
                CurrentId.Set(type.Id);

                TroopObjectType.Set(type);

                // Only three kinds are mapped. Any other kind leaves IconIndex at its previous
                // value.
                switch (type.TroopsInfo.KindId)
                {
                    case TroopsKindId.Attacking:
                        IconIndex.Set(0);
                        break;
                    case TroopsKindId.Defensive:
                        IconIndex.Set(1);
                        break;
                    case TroopsKindId.Recon:
                        IconIndex.Set(2);
                        break;
                }
                
                // Each base group and its "2" variant share one icon, so Armoured2 gives 1, the
                // same as Armoured. Groups not listed, such as Robots, leave GroupIconIndex
                // unchanged.
                switch (type.TroopsInfo.GroupId)
                {
                    case TroopsGroupId.Infantry:
                    case TroopsGroupId.Infantry2:
                        GroupIconIndex.Set(0);
                        break;
                    case TroopsGroupId.Armoured:
                    case TroopsGroupId.Armoured2:
                        GroupIconIndex.Set(1);
                        break;
                    case TroopsGroupId.Artillery:
                    case TroopsGroupId.Artillery2:
                        GroupIconIndex.Set(2);
                        break;
                    case TroopsGroupId.Aerospace:
                    case TroopsGroupId.Aerospace2:
                        GroupIconIndex.Set(3);
                        break;
                    case TroopsGroupId.Missile:
                        GroupIconIndex.Set(4);
                        break;
                }
                
                // Shows for any non-zero level below 20. For example, 5 shows the button, while
                // null, 0 or 20 hide it.
                ShowOpenTechButton.Set(techLevel.HasValue && techLevel.Value != 0 && techLevel.Value < 20);
            }
            else
            {
                IsRobot.Set(value: true);
                
                // A type with BuildingInfo is labelled with the Robots group name through
                // TroopType below.
                groupId = TroopsGroupId.Robots;
                TroopsKindId kindId = TroopsKindId.Defensive;

                // RobotId and RobotLevel change only when the user has a bought object of this
                // type. Otherwise they keep earlier values.
                SceneObject robotObject = user.Buying.GetBuyingObject(type);
                if (robotObject != null)
                {
                    RobotId.Set(robotObject.TypeId);
                    RobotLevel.Set(robotObject.Level);
                }              
            }

            FullDescription.Set(type.Description);
            TroopType.Set(groupId.GetLocalizedName());
            // Always takes the frame of level 1, even for a robot whose RobotLevel is higher.
            IconUrl.Set(type.GraphicsInfo.LevelDictionary[1].FrameName);
            // The same cast is applied to robot types, so the mutant, imperial and special-force
            // checks run on their ids too.
            TroopsTypeId troopId = (TroopsTypeId) type.Id;
            IsBundleImage.Set(troopId.IsMutant() || troopId.IsImperial() || troopId.IsSpecialForce());
        }

        public void OnOpenTechnology()
        {
        }       
        
    }
}
