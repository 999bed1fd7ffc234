/*
 * Moves this transform between 2D positions from Positions, chosen by a bound int index or bool
 * flag. Bind subscribes when the property at Path is an int or bool property; OnChange checks the
 * index against the list and passes the chosen vector to SetPosition, then runs base OnChange.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [AddComponentMenu("Braredex/Bindings/Multi Position Binding")]
    [Obsolete("Not used", true)]
    public class MultiPositionBinding : NguiBinding
    {
        public List<Vector2> Positions;

        protected Property<int> PositionIndex;
        protected Property<bool> PositionFlag;

        /// <summary>
        /// A null or unmatched property leaves both fields null, so no handler is attached.
        /// </summary>
        protected override void Bind()
        {
            var findedProp = this.FindProperty(this.Path);
            this.PositionIndex = findedProp as Property<int>;
            if (this.PositionIndex == null)
            {
                this.PositionFlag = findedProp as Property<bool>;
            }

            if (this.PositionFlag != null || this.PositionIndex != null)
            {
                findedProp.OnChange += this.OnChange;
            }
        }

        protected override void Unbind()
        {
            this.Unsubscribe(ref this.PositionIndex);
            this.Unsubscribe(ref this.PositionFlag);
        }

        protected override void OnChange()
        {
            // Returns quietly when nothing is bound or Positions is null or empty.
            if ((this.PositionIndex == null && this.PositionFlag == null) || this.Positions == null || this.Positions.Count == 0)
            {
                return;
            }
            int positionIndex;

            if (this.PositionIndex != null)
            {
                positionIndex = this.PositionIndex.Value;
                if (positionIndex < 0 || positionIndex >= this.Positions.Count)
                {
                    throw new IndexOutOfRangeException(string.Format("PositionIndex is out of range! [value={0}] [count={1}]", positionIndex, this.Positions.Count));
                }
            }
            else
            {
                // false picks Positions[0] and true picks Positions[1]; the flag form needs
                // exactly two entries and throws otherwise.
                positionIndex = this.PositionFlag.Value ? 1 : 0;
                if (this.Positions.Count != 2)
                {
                    throw new InvalidOperationException("Positions.Count != 2");
                }
            }
            this.SetPosition(this.Positions[positionIndex]);

            base.OnChange();
        }

        /// <summary>
        /// The Vector2 converts to a Vector3 with z set to 0, so any existing local z offset is
        /// replaced.
        /// </summary>
        protected virtual void SetPosition(Vector2 position)
        {
            this.transform.localPosition = position;
        }
    }
}
