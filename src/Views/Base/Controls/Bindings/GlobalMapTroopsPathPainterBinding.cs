/*
 * Colours a troop path painter according to a bound GlobalMapUnitType value. Bind looks up that
 * property by Path and subscribes OnChange to it. On each change, the enum's integer value is
 * matched against the Colors list, and the painter receives the matching colour with the two
 * materials. Unbind drops the subscription.
 */
using System;
using System.Collections.Generic;

using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.GlobalMap.Troops;
using Assets.Views.Common.Binding.Core;

using UnityEngine;

namespace Assets.Views.Base.Controls.Bindings
{
    public class GlobalMapTroopsPathPainterBinding : NguiBinding
    {
        [Serializable]
        public struct ColorData
        {
            /// <summary>
            /// Compared with the bound GlobalMapUnitType cast to int, so entries must use the
            /// enum's numeric values.
            /// </summary>
            public int Value;
            public Color Color;
        }

        public List<ColorData> Colors;

        public GlobalMapTroopsPathPainter Painter;

        public Material Material;

        public Material PointsMaterial;

        private Property<GlobalMapUnitType> _colorId;

        protected override void OnAwake()
        {
            // Falls back to a painter on the same GameObject when none is assigned in the
            // inspector.
            if (Painter == null)
            {
                Painter = gameObject.GetComponent<GlobalMapTroopsPathPainter>();
            }
        }

        protected override void Bind()
        {
            _colorId = FindProperty<GlobalMapUnitType>(Path);

            if (_colorId == null)
            {
                return;
            }

            _colorId.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            this.Unsubscribe(ref _colorId);
        }

        protected override void OnChange()
        {
            if (_colorId == null)
            {
                return;
            }
            // The first matching entry wins when values repeat; with no match the painter keeps
            // its previous colour.
            foreach (var color in Colors)
            {
                if (color.Value == (int)_colorId.Value)
                {
                    Painter.Set(color.Color, Material, PointsMaterial);
                    break;
                }
            }

            base.OnChange();
        }
    }
}
