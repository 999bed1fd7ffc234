/*
 * Obsolete text binding that re-runs anchor layout on a background container widget after each new
 * text value, so the background follows the label's new size.
 */
using System;

using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using Assets.Views.Common.Binding.UI.Text;

using UnityEngine;

namespace Assets.Views.Controls.Bindings
{    
    /// <summary>
    /// Label binding with dynamic resize
    /// </summary> 
    [System.Serializable]
    [AddComponentMenu("Braredex/Binding/Alert Text Binding")]
    [Obsolete]
    public class AlertTextBinding : NguiTextBinding
    {
        #region Fields
    
        /// <summary>
        /// reference to parent window that need resize push          
        /// </summary>
        public GameObject BackgroundContainer;

        /// <summary>
        /// reference to parent windows widget
        /// </summary>
        private UIWidget _containerVWidget;

        #endregion

        #region Methods

        protected override void OnAwake()
        {
            // The base awake runs first; a missing container throws, while a container without a
            // UIWidget leaves the cached widget null.
            base.OnAwake();
            if (this.BackgroundContainer != null)
            {
                this._containerVWidget = BackgroundContainer.GetComponent<UIWidget>();
            }
            else
            {
                throw new InvalidOperationException("Alert lable parent container wasn't set");
            }
        }

        protected override void ApplyNewValue(string newValue)
        {            
            // Anchors update only after the base has applied the text, so the container measures
            // the new label size; this step is skipped when the container has no UIWidget.
            base.ApplyNewValue(newValue);
            
            if(_containerVWidget != null)
                this._containerVWidget.UpdateAnchors();

        }        
                
        #endregion        
    }    
}
