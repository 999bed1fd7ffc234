/*
 * Applies a preset colour and brightness, chosen by a ColorType value, to a UIWidget. The static
 * Datas table is indexed by the ColorType cast to int, and each entry pairs a brightness value
 * with an RGB colour. SetColor stores the choice and reapplies it. Awake applies the serialized
 * choice, falling back to this object's UIWidget when Target is unassigned, and because of
 * ExecuteInEditMode it also does so inside the editor.
 */
using Assets.ViewModel.Base.Common;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Views.Common.Buttons
{
    [ExecuteInEditMode]
    public class TDRColorsPreset : MonoBehaviour
    {
        /// <summary>
        /// If no target is assigned and none is found on this object, ApplyColor does nothing.
        /// </summary>
        public UIWidget Target;

        /// <summary>
        /// FormerlySerializedAs makes Unity load values saved under the field name "Color" into
        /// _color.
        /// </summary>
        [FormerlySerializedAs("Color")][SerializeField]private ColorType _color;

        public struct ColorData
        {
            public readonly float Brightness;
            public readonly Color Color;
            public ColorData(float brightness, Color color)
            {
                Brightness = brightness;
                Color = color;
            }
        }

        /// <summary>
        /// Row order is the contract: entry n is used for the ColorType whose integer value is n,
        /// so the entries must stay aligned with that enum.
        /// </summary>
        private static readonly ColorData[] Datas = 
        {
            new ColorData(1,new Color(1,1,1)),
            new ColorData(1,new Color(0.5f,0.74f,0.97f)),
            new ColorData(1,new Color(0.97f,0.96f,0.63f)),
            new ColorData(1,new Color(0.32f,0.93f,0)),
            new ColorData(1,new Color(0.97f,0.36f,0)),
            new ColorData(1,new Color(0.46f,0.76f,1f)),
            new ColorData(1,new Color(1f,0.8f,1f)),
            new ColorData(1,new Color(0.74f,0.92f,0.25f)),
            new ColorData(1,new Color(0.95f,0.97f,0.05f)),
            new ColorData(1,new Color(1,1,1)),
            new ColorData(1,new Color(0.5f,0.74f,0.97f)),
            new ColorData(1,new Color(0.32f,0.93f,0)),
            new ColorData(1,new Color(1f,0.4f,0.4f)),
          
            new ColorData(2,new Color(1f,0.6f,0)),
            new ColorData(1.6f,new Color(0.1f,1,0.07f)),
            new ColorData(2,new Color(0.13f,0.64f,1f)),
            new ColorData(2.2f,new Color(0.74f,0.13f,1)),
            new ColorData(2,new Color(1,0.125f,0)),
            new ColorData(2,new Color(1,0.13f,0.94f)),
            new ColorData(1,new Color(1f,0.36f,0.35f)),

            new ColorData(1,new Color(0,0.89f,0.12f)),
            new ColorData(1,new Color(0.67f,0.57f,1f)),
            new ColorData(1,new Color(0.125f,0.703f,0.129f)),
            new ColorData(1.24f,new Color(1,0.423f,0.086f)),
            new ColorData(2.55f,new Color(0.122f,0.349f,0.722f)),
            new ColorData(1,new Color(1,0,1)),

            new ColorData(1,new Color(0,0.58f,0.427f)),
            new ColorData(1.5f,new Color(1,1,0)),
            new ColorData(1f,new Color(0.384f,1,0.616f)),

            new ColorData(1,new Color(0.305f,0.16f,0.784f)),
            new ColorData(1.5f,new Color(0.866f,0.152f,0.247f)),
            new ColorData(1,new Color(0.117f,0.596f,0.25f)),
            new ColorData(1.9f,new Color(0.1f,1,0.07f)),
            new ColorData(2.2f,new Color(0.866f,0.152f,0.247f)),
            new ColorData(1,new Color(0.765f,0.765f,0.765f)),

            new ColorData(1,new Color(1,0.8f,0)),
            new ColorData(2,new Color(0.195f,0.93f,0.768f)),
            new ColorData(1,new Color(0.195f,0.93f,0.768f)),            
            new ColorData(1,new Color(0.753f,0.87f,0.961f)),            
            new ColorData(1,new Color(0.191f,0.402f,1f)),            
            new ColorData(1,new Color(0.328f,0.777f,0f)),            
            new ColorData(1,new Color(0.2695f,0.4414f,0.6445f)),           
            new ColorData(2,new Color(0.86f,0.21f,0.16f)),

            new ColorData(1,new Color(0.776f,0.773f,0.773f)),
            new ColorData(1,new Color(0.424f,0.878f,0.239f)),
            new ColorData(1,new Color(0.227f,0.906f,0.859f)),
            new ColorData(1,new Color(0.917f,0.525f,1f)),
            new ColorData(1,new Color(0.965f,0.851f,0.208f)),
            new ColorData(1,new Color(0.957f,0.522f,0.247f)),

            new ColorData(1,new Color(0,0,0)),
        };

        /// <summary>
        /// There is no range check, so a ColorType whose integer value is negative or not below the
        /// table length throws IndexOutOfRangeException, both here and in ApplyColor.
        /// </summary>
        public static ColorData GetColor(ColorType type)
        {
            return Datas[(int)type];
        }

        protected void Awake()
        {
            if (Target == null)
            {
                Target = GetComponent<UIWidget>();
            }
            ApplyColor();
        }

        public void SetColor(ColorType color)
        {
            _color = color;
            ApplyColor();
        }

        private void ApplyColor()
        {
            if (Target == null)
            {
                return;
            }
            var color = Datas[(int)_color];
            // Early exit compares the full colour including alpha, and the brightness, so a preset
            // differing only in alpha or brightness is still applied with the target's own alpha kept.
            if (Target.color == color.Color && Target.Brightness == color.Brightness)
            {
                return;
            }
            // For example, a widget at (0.2, 0.2, 0.2, 0.5) given an entry with brightness 2 and
            // RGB (1, 0.5, 0) ends as (1, 0.5, 0, 0.5) with Brightness 2.
            Color t = Target.color;
            t.r = color.Color.r;
            t.g = color.Color.g;
            t.b = color.Color.b;
            Target.Brightness = color.Brightness;
            Target.color = t;
        }
    }
}
