/*
 * Unity component holding a list of colors, with initial capacity two.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
    public class ColorList : MonoBehaviour
    {
        public List<Color> Colors = new List<Color>(2);
    }
}
