/*
 * Shows an achievement quest icon by mapping an int quest id to a sprite name. Bind resolves the
 * property at Path as Property<int> and subscribes OnChange. Each change reads the id and writes
 * GetSpriteName's result onto the UISprite on the same object. GetSpriteName maps ids to an
 * AchievementIcons value and uses that value's ordinal as an index into SpriteNames. It falls back
 * to a name built from the id when nothing matches or the list is too short.
 */
namespace Assets.Views.Controls.Bindings
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Assets.Model.Base.Gameplay.Quests;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.Views.Common.Binding.Core;
    using Assets.Views.Common.Binding.Core.Helpers;

    using UnityEngine;

    /// <summary> Binding for achievement quest </summary>
    [AddComponentMenu("Braredex/Bindings/Achievement Quest Icon Binding")]
    public class AchievementIconBinding : NguiBinding
    {
        #region Fields

        /// <summary>
        /// Sprite names indexed by AchievementIcons ordinal and filled in the inspector; entry 0 is
        /// used for RatingTop, entry 4 for Technology, and so on.
        /// </summary>
        public List<string> SpriteNames;

        /// <summary> Reference to sprite for manipulating </summary>
        private UISprite _uiSprite;

        /// <summary> Reference to property </summary>
        protected Property<int> SpriteNameIndex;

        #endregion

        /// <summary>
        /// Members take values from 0 upward in declaration order, and those values index
        /// SpriteNames, so inserting or reordering a member shifts which list entry each icon uses.
        /// </summary>
        enum AchievementIcons
        {
            RatingTop,
            SteelResources,
            Rainforcement,
            GoldResources,
            Technology,
            MeatResources,
            Caravan,
            AllianceDailyQuest,
            PersonalDailyQuest,
            Attack,
            AllianceRating,
            AllResources,
            Worker,
            MeatLocation,
            SteelLocation,
            GoldLocation,
            CrystalLocation,
            RaidAttack,
            Defense,
            Bunker,
            CreateAlliance,
            FacebookId,
            Virality,
            BraredexId,
            BindAccount,
        }

        #region Methods

        #region NguiBinding

        /// <summary>
        /// Getting reference to components and initialize them
        /// </summary>
        protected override void OnAwake()
        {
            this._uiSprite = this.gameObject.GetComponent<UISprite>();

            if (this._uiSprite == null)
            {
                throw new NullReferenceException("UISprite == null");
            }
        }

        /// <summary>
        /// find referenced properties
        /// </summary>
        protected override void Bind()
        {
            // The untyped property is looked up first and then narrowed to Property<int>; a
            // missing or non-int property leaves the binding unsubscribed and the sprite
            // unchanged.
            Property property = this.FindProperty(this.Path);
            if (property == null)
            {
                return;
            }

            var initializedFromBase = PropertiesHelper.TryGetProperty(property, out this.SpriteNameIndex);
            if (!initializedFromBase)
            {
                return;
            }

            property.OnChange += this.OnChange;
        }

        /// <summary>
        /// dispose properies
        /// </summary>
        protected override void Unbind()
        {
            this.Unsubscribe(ref this.SpriteNameIndex);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// apply new value to sprite
        /// </summary>
        protected override void OnChange()
        {
            // Guards against a change arriving when Bind did not resolve an int property.
            if (SpriteNameIndex == null)
            {
                return;
            }

            var newValue = SpriteNameIndex.Value;
            _uiSprite.spriteName = this.GetSpriteName(newValue);
            base.OnChange();
        }

        #endregion

        #region Protected members

        protected virtual string GetSpriteName(int id)
        {
            #region strange ifs

            // The checks run in sequence without else, so when several match, the last assignment
            // wins; null means no icon has matched yet.
            AchievementIcons? spriteIndex = null;
            if (id == 0 || id == 1)
            {
                spriteIndex = AchievementIcons.RatingTop;
            }

            if (id == 10 || id == 24)
            {
                spriteIndex = AchievementIcons.SteelResources;
            }

            if (id == 3 || id == 2)
            {
                spriteIndex = AchievementIcons.Rainforcement;
            }

            if (id == 11 || id == 25)
            {
                spriteIndex = AchievementIcons.GoldResources;
            }

            if (id == 12 || id == 13 || id == 23)
            {
                spriteIndex = AchievementIcons.Technology;
            }

            if (id == 9 || id == 26)
            {
                spriteIndex = AchievementIcons.MeatResources;
            }

            if (id == 28)
            {
                spriteIndex = AchievementIcons.Caravan;
            }

            if (id == 30)
            {
                spriteIndex = AchievementIcons.AllianceDailyQuest;
            }

            if (id == 29)
            {
                spriteIndex = AchievementIcons.PersonalDailyQuest;
            }

            if (id == 32)
            {
                spriteIndex = AchievementIcons.Attack;
            }

            // Ids above 200000 are reduced by 200000 before the remaining checks, while the checks
            // above still use the original id; for example, 200110 becomes 110.
            var challengeId = id - 200000;

            if (challengeId > 0)
            {
                id = challengeId;
            }

            // 110 also appears in the RaidAttack check further down, which runs later and
            // overrides this, so both 110 and 200110 end as RaidAttack.
            if (id == 110 || id == 157 || id == 160001 || id == 160000)
            {
                spriteIndex = AchievementIcons.Attack;
            }


            #endregion
            // Ranges use inclusive bounds, so every id from 14000 through 14004 maps to
            // Technology.
            if (id >= 14000 && id <= 14004)
            {
                spriteIndex = AchievementIcons.Technology;
            }

            if ((id >= 16030 && id <= 16034) || id == 179)
            {
                spriteIndex = AchievementIcons.Caravan;
            }

            if (id >= 13080 && id <= 13084)
            {
                spriteIndex = AchievementIcons.Rainforcement;
            }

            if (id >= 16041 && id <= 16050)
            {
                spriteIndex = AchievementIcons.PersonalDailyQuest;
            }

            if (id >= 16051 && id <= 16060)
            {
                spriteIndex = AchievementIcons.AllianceDailyQuest;
            }

            if (id == 180 || (id >= 1636 && id <= 1641))
            {
                spriteIndex = AchievementIcons.AllianceRating;
            }

            if (id >= 14035 && id <= 14039)
            {
                spriteIndex = AchievementIcons.RatingTop;
            }

            if (id == 15001)
            {
                spriteIndex = AchievementIcons.FacebookId;
            }

            if (id == 160003)
            {
                spriteIndex = AchievementIcons.AllResources;
            }

            if (id == 70751 || id == 70753 || id == 70754)
            {
                spriteIndex = AchievementIcons.SteelResources;
            }

            if (id == 70001 || id == 70002)
            {
                spriteIndex = AchievementIcons.MeatLocation;
            }

            if (id == 70004 || id == 70003)
            {
                spriteIndex = AchievementIcons.GoldLocation;
            }

            if (id == 70758)
            {
                spriteIndex = AchievementIcons.CreateAlliance;
            }

            if (id == 70005 || id == 70006)
            {
                spriteIndex = AchievementIcons.SteelLocation;
            }

            if (id == 70007 || id == 70008)
            {
                spriteIndex = AchievementIcons.CrystalLocation;
            }

            // -1 is listed here, and the offset step never rewrites it because -1 minus 200000 is
            // negative.
            if (id == 120 || id == 129 || id == 139 || id == 150 || id == 110 || id == 160000 || id == 160002 || id == -1)
            {
                spriteIndex = AchievementIcons.RaidAttack;
            }

            if (id == 128 || id == 183)
            {
                spriteIndex = AchievementIcons.Defense;
            }

            if (id == 170 || id == 171 || id == 172)
            {
                spriteIndex = AchievementIcons.Bunker;
            }

            if (id == 15001)
            {
                spriteIndex = AchievementIcons.FacebookId;
            }

            if (id == 15000)
            {
                spriteIndex = AchievementIcons.BraredexId;
            }
            
            // These ids are compared against FeatureQuestId members after all the numeric cases,
            // so an id equal to one of them ends with these icons whatever matched earlier.
            if (id == FeatureQuestId.BindAccount)
            {
                spriteIndex = AchievementIcons.BindAccount;
            }

            if (id == FeatureQuestId.ViralityAchievement)
            {
                spriteIndex = AchievementIcons.Virality;
            }


            // The enum value is used as a list index only when SpriteNames has enough entries;
            // otherwise control falls through to the fallback name.
            if (spriteIndex != null)
            {
                var index = (int)spriteIndex;
                if (index >= 0 && index < SpriteNames.Count)
                {
                    return SpriteNames[index];
                }
            }

            // The fallback uses the possibly reduced id, so an unmatched 5 yields q_5, and 200005
            // also yields q_5.
            return string.Format("q_{0}", id.ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        #endregion
    }
}
