/*
 * Switches a UILabel's effect color, effect distance and effect style together, picking an entry
 * from three parallel lists by a bound int index or bool flag. OnAwake requires a UILabel on the
 * same GameObject and throws otherwise. Bind keeps the property as an int or bool property and
 * subscribes to it; OnChange reads each list independently, so the lists may differ in length and
 * a list too short for the index is left unapplied.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    /// <summary>
    /// Do not use! comparison properties Types (Path: 'int', 'bool')
    /// </summary>
    [Serializable]
    [AddComponentMenu("Braredex/Bindings/Multi Label Effect Binding")]
    [Obsolete("Not used", true)]
    public class MultiLabelEffectBinding : NguiBinding
    {
        /// <summary>
        /// The three lists are indexed in parallel; entry i of each list is applied together when
        /// the int property equals i.
        /// </summary>
        public List<UILabel.Effect> EffectTypes = new List<UILabel.Effect>();
        public List<Color> Colors = new List<Color>();
        public List<Vector2> EffectDistances = new List<Vector2>();
        /// <summary>
        /// X and Y choose which axes of an EffectDistances entry are written; an axis set to false
        /// keeps the label's current value.
        /// </summary>
        public bool X = true, Y = true;

        protected UILabel LabelReceiver;
        protected Property<int> ColorIndex;
        protected Property<bool> ColorFlag;

        protected override void OnAwake()
        {
            this.LabelReceiver = this.gameObject.GetComponent<UILabel>();
            if (this.LabelReceiver == null)
            {
                throw new NullReferenceException("LabelReceiver == null");
            }
        }

        protected override void Bind()
        {
            var findedProp = this.FindProperty(this.Path);
            if (findedProp == null)
            {
                return;
            }

            // The int form is tried first, then the bool form; if neither matches, nothing is
            // subscribed.
            if (
                !PropertiesHelper.TryGetProperty(findedProp, out this.ColorIndex) &&
                !PropertiesHelper.TryGetProperty(findedProp, out this.ColorFlag)
                )
            {
                return;
            }

            findedProp.OnChange += this.OnChange;
        }

        protected override void Unbind()
        {
            this.Unsubscribe(ref this.ColorIndex);
            this.Unsubscribe(ref this.ColorFlag);
        }

        protected override void OnChange()
        {
            base.OnChange();

            // Only negative indexes throw; an index past the end of one list just skips that list.
            if (this.ColorIndex != null)
            {
                var index = this.ColorIndex.Value;
                if (index < 0)
                {
                    throw new IndexOutOfRangeException("ColorIndex is < 0");
                }

                // With Colors holding 3 entries, EffectDistances 1 and an index of 2, the color is
                // set while distance and style stay unchanged.
                if (this.Colors.Count > index)
                {
                    this.SetEffectColor(this.Colors[index]);
                }
                if (this.EffectDistances.Count > index)
                {
                    this.SetEffectDistanceOffset(this.EffectDistances[index]);
                }
                if (this.EffectTypes.Count > index)
                {
                    this.SetEffectType(this.EffectTypes[index]);
                }
            }
            else if (this.ColorFlag != null)
            {
                // false picks entry 0 and true picks entry 1; a list with one entry or none is
                // skipped for both values.
                var index = this.ColorFlag.Value ? 1 : 0;

                if (this.Colors.Count > 1)
                {
                    this.SetEffectColor(this.Colors[index]);
                }
                if (this.EffectDistances.Count > 1)
                {
                    this.SetEffectDistanceOffset(this.EffectDistances[index]);
                }
                if (this.EffectTypes.Count > 1)
                {
                    this.SetEffectType(this.EffectTypes[index]);
                }
            }

            base.OnChange();
        }

        protected virtual void SetEffectColor(Color color)
        {
            if (this.LabelReceiver == null)
            {
                return;
            }
            this.LabelReceiver.effectColor = color;
        }

        protected virtual void SetEffectDistanceOffset(Vector2 distance)
        {
            if (this.LabelReceiver == null)
            {
                return;
            }
            // With X true, Y false, a new distance of (2, 5) and a current one of (1, 1), the
            // label ends up with (2, 1).
            this.LabelReceiver.effectDistance = new Vector2(this.X ? distance.x : this.LabelReceiver.effectDistance.x, this.Y ? distance.y : this.LabelReceiver.effectDistance.y);
        }

        protected virtual void SetEffectType(UILabel.Effect effectType)
        {
            if (this.LabelReceiver == null)
            {
                return;
            }
            this.LabelReceiver.effectStyle = effectType;
        }
    }
}
