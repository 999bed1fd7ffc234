/*
 * Unity component that keeps at most one of its listed GameObjects active, chosen by Index.
 * Setting Index deactivates every other non-null object, activates the chosen one when the index
 * is in range, then raises OnChange. Setting the current value again does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
    public class Demultiplexer : MonoBehaviour
    {
        /// <summary>
        /// Starts at -1 so that the Index = 0 set in Awake differs from the current value and
        /// actually runs.
        /// </summary>
        private int _index = -1;

        public List<GameObject> Objects;

        public GameObject Selected { get; private set; }

        public int Index
        {
            get { return _index; }
            set { SetNewValue(value); }
        }
        
        public event Action<int> OnChange;

        protected void Awake()
        {
            Index = 0;
        }                

        protected void Reset()
        {            
        }

        private void SetNewValue(int value)
        {
            if (value == _index)
                return;

            for (int i = 0; i < Objects.Count; i++)
            {                
                var @object = Objects[i];
                if (@object != null && i != value)
                {                    
                    @object.SetActive(false);
                }
            }
            
            // An out-of-range value such as -1 leaves every object inactive, because the loop
            // above already skipped none of them.
            if (value >= 0 && value < Objects.Count)
            {
                Selected = Objects[value];
                if (Selected != null)
                    Selected.SetActive(true);
            }

            _index = value;
            if (OnChange != null)
            {
                OnChange(_index);
            }
        }
    }
}
