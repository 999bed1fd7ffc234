/*
 * Shows one of several sprites on this object's UISprite according to an int property found at
 * Path. Bind looks the property up and subscribes OnChange to it, and Unbind detaches it and
 * clears the reference, so OnChange does nothing until the next Bind. Each change searches
 * BindedIconsList for the first entry whose EnumValueId equals the value and writes that entry's
 * SpriteName to the sprite.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Buttons
{
    public class PresetIconBinding:NguiBinding
    {
        /// <summary>
        /// Searched in order on each change, so when two entries share an EnumValueId the earlier
        /// one wins.
        /// </summary>
        public List<BindedIcons> BindedIconsList;

        private Assets.ViewModel.Base.Common.Contextes.Core.Property _currentPathValue;

        protected UISprite TargetSprite;

        public bool PixelPerfect;
        
        protected override void OnAwake()
        {
            // The binding requires a UISprite on the same object and throws if there is none, so a
            // misplaced binding fails at startup rather than on the first change.
            TargetSprite = gameObject.GetComponent<UISprite>();

            if(TargetSprite == null)
            {
                throw new NullReferenceException("TargetSprite == null");
            }
        }
        
        protected override void Bind()
        {
            // Only an int-typed property is requested. If none is found, nothing is subscribed and
            // the sprite keeps its current name.
            _currentPathValue = this.FindProperty<int>(Path);
            if (_currentPathValue != null)
            {
                _currentPathValue.OnChange += OnChange;
            }
        }
        
        protected override void Unbind()
        {
            if (_currentPathValue != null)
            {
                _currentPathValue.OnChange -= OnChange;
                _currentPathValue = null;
            }
        }

        protected override void OnChange()
        {
            if(_currentPathValue == null || TargetSprite == null)
            {
                return;
            }
            Type type = _currentPathValue.GetNestedType();
            object rawValue = _currentPathValue.GetRawValue();
            int indexOfIcon;
            // Both branches compare the raw value, cast to int, with EnumValueId. When nothing
            // matches, indexOfIcon ends equal to the list count; for example, value 4 against ids
            // 0, 1, 2 leaves it at 3.
            for (indexOfIcon = 0; indexOfIcon < BindedIconsList.Count; indexOfIcon++)
            {
                if (type == typeof(int) && (int)rawValue == BindedIconsList[indexOfIcon].EnumValueId)
                {
                    break;
                }
                else if((int)rawValue == Convert.ToInt32(BindedIconsList[indexOfIcon].EnumValueId))
                {
                    break;
                }
            }
            if(indexOfIcon >= BindedIconsList.Count)
            {
                Debug.LogError("PresetIconBinding: Binded enum value is not found in the associated list");
                return;
            }

            TargetSprite.spriteName = BindedIconsList[indexOfIcon].SpriteName;
            // MakePixelPerfect resizes the widget to the new sprite's native size. Otherwise the
            // widget keeps its current size and only the atlas sprite is looked up.
            if(PixelPerfect)
            {
                TargetSprite.MakePixelPerfect();
            }
            else
            {
                TargetSprite.GetAtlasSprite();
            }
            // Reached only after a successful match, because the not-found path returns before
            // this line.
            base.OnChange();
        }
        
        [Serializable]
        public struct BindedIcons
        {
            public int EnumValueId;
            public string SpriteName;
        }
    };
}
