using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;

namespace Assets.Views.Base.Common.Binding2.SynchBlock
{
    /// <summary>
    /// Shows or hides the receivers' objects by the boolean, either by switching them on and off
    /// or by their widget's alpha, playing the tweener given for that direction.
    /// </summary>
    [Serializable]
    public class ActivityBindingSynchBlock : BooleanBindingSynchBlock
    {
        public enum ActivateModeType
        {
            Activate,
            Visibility
        }

        public ActivateModeType ActivateMode;

        public UITweener ActivateTweener;
        public UITweener DeactivateTweener;

        protected override void ApplyNewValue(bool newValue)
        {
            foreach (ReceiverBase receiver in OuterBinding.ReceiverBlock.Receivers)
            {
                PropertyData propertyFrom = new PropertyData();
                propertyFrom.Property = new BoolProperty(newValue);
                // Read by position: the mode, then the tweener.
                propertyFrom.Params = new List<object>() { ActivateMode, newValue ? ActivateTweener : DeactivateTweener };
                OuterBinding.TransportBlock.TrySet(propertyFrom, receiver);
            }
        }
    }
}
