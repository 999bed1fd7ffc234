/*
 * Shows an achievement quest icon on the attached UISprite by turning an int quest id into an
 * atlas sprite name with a q_ prefix. Bind subscribes the int property at Path, and OnChange reads
 * the id on each change. GetSpriteName builds the name directly as a string, with no inspector
 * list involved.
 */
namespace Assets.Views.Controls.Bindings
{
    using System;
    using System.Globalization;

    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.Views.Common.Binding.Core;    

    using UnityEngine;

    /// <summary>
    /// Binding for achievement quest
    /// </summary>
    [AddComponentMenu("Braredex/Bindings/Achievement Quest Icon Binding")]
    public class AchievementQuestsBinding : NguiBinding
    {
        #region Fields      

        /// <summary>
        /// Reference to sprite for manipulating
        /// </summary>
        private UISprite _uiSprite;

        /// <summary>
        /// Reference to property
        /// </summary>
        protected Property<int> SpriteNameIndex;

        #endregion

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
            // A missing or non-int property leaves the binding inactive; OnChange then returns
            // without touching the sprite.
            this.SpriteNameIndex = this.FindProperty<int>(this.Path);
            if (SpriteNameIndex != null)
            {
                this.SpriteNameIndex.OnChange += this.OnChange;
            }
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
            // Guards against a change arriving when Bind found no int property.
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

            // An empty string marks that nothing has matched so far; later matches overwrite
            // earlier ones.
            var spriteName = string.Empty;

            if (id == 0 || id == 1)
            {
                spriteName = "0_1";
            }

            if (id == 10 || id == 24)
            {
                spriteName = "10_24";
            }

            if (id == 3 || id == 2)
            {
                spriteName = "2_3";
            }

            if (id == 11 || id == 25)
            {
                spriteName = "11_25";
            }

            if (id == 12 || id == 13 || id == 23)
            {
                spriteName = "12_13";
            }

            if (id == 9 || id == 26)
            {
                spriteName = "9_26";
            }

            if (id == 28)
            {
                spriteName = "caravan";
            }

            if (id == 30)
            {
                spriteName = "14051_14060";
            }

            if (id == 29)
            {
                spriteName = "14041_14050";
            }

            if (id == 32)
            {
                spriteName = "110_157";
            }

            // Ids above 200000 lose that offset before the checks below, so 200120 is treated as
            // 120 and ends as q_raid; the checks above used the original id.
            var challengeId = id - 200000;

            if (challengeId > 0)
            {
                id = challengeId;
            }

            if (id == 110 || id == 157 || id == 160001 || id == 160000)
            {
                spriteName = "110_157";
            }


            #endregion
            // Ranges use inclusive bounds, so 14000 through 14004 all give 12_13.
            if (id >= 14000 && id <= 14004)
            {
                spriteName = "12_13";
            }

            if ((id >= 16030 && id <= 16034) || id == 179)
            {
                spriteName = "caravan";
            }

            if (id >= 13080 && id <= 13084)
            {
                spriteName = "2_3";
            }

            if (id >= 16041 && id <= 16050)
            {
                spriteName = "14041_14050";
            }

            if (id >= 16051 && id <= 16060)
            {
                spriteName = "14051_14060";
            }

            if (id == 180 || (id >= 1636 && id <= 1641))
            {
                spriteName = "180_1636_1641";
            }

            if (id >= 14035 && id <= 14039)
            {
                spriteName = "0_1";
            }

            if (id == 160003)
            {
                spriteName = "8";
            }

            // Returns early with no q_ prefix and skips every later check, so these three ids
            // always give engineers_icon.
            if (id == 70751 || id == 70753 || id == 70754)
            {
                return "engineers_icon";
            }

            if (id == 70001 || id == 70002)
            {
                spriteName = "129";
            }

            if (id == 70004 || id == 70003)
            {
                spriteName = "120";
            }

            if (id == 70005 || id == 70006)
            {
                spriteName = "139";
            }

            if (id == 70007 || id == 70008)
            {
                spriteName = "150";
            }

            // -1 also maps to raid, and the offset step never rewrites it because -1 minus 200000
            // is negative.
            if (id == 120 || id == 129 || id == 139 || id == 150 || id == 110 || id == 160000 || id == 160002 || id == -1)
            {
                spriteName = "raid";
            }

            if (id == 128 || id == 183)
            {
                spriteName = "128_183";
            }

            if (id == 170 || id == 171 || id == 172)
            {
                spriteName = "170_171_172";
            }

            // Unmatched ids use their own number, so id 5 gives 5 and then q_5.
            if (spriteName.Equals(string.Empty))
            {
                spriteName = id.ToString(CultureInfo.InvariantCulture);
            }

            // Adds the q_ prefix; for example, id 12 gives 12_13 and returns q_12_13.
            return spriteName.Equals(string.Empty) ? "q_12_13" : string.Format("{0}{1}", "q_", spriteName);
        }

        #endregion

        #endregion
    }
}
