/*
 * Atlas holder for the sector, which registers itself in the shared holder registry under the
 * Sector type.
 */
using Assets.Views.Controls.Helpers;
using UnityEngine;

namespace Assets.Views.Controls.MainScene.Sector
{
    public class SectorAtlasesHolder : AtlasHolderBehavior
    {
        public override AtlasTypes AtlasesType
        {
            get
            {
                return AtlasTypes.Sector;
            }
        }
    }
}
