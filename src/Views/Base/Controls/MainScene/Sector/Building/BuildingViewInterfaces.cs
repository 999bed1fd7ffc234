/*
 * Holds the HSV flag set and three small contracts for building views: setting an animation state
 * at once or deferred, animating HSV values, and reading or writing a depth.
 */
using System;

using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;

using UnityEngine;
using JetBrains.Annotations;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    [Flags] public enum HsvParams
    {
        None       = 0,
        Hue        = 1,
        Saturation = 2,
        Brightness = 4,

        /// <summary>
        /// All is 7, the union of Hue, Saturation and Brightness (1 | 2 | 4).
        /// </summary>
        All        = 7,
    }

    public interface IBuildingAnimationStateSetter
    {
        void SetState(
            SectorBuildingInfoContext.BuildingState state);

        void SetStateDeferred(
            SectorBuildingInfoContext.BuildingState state);
    }

    public interface IHsvChangeable
    {
        /// <summary>
        /// Animates from one HSV vector to another over duration along curve; paramsToChange
        /// chooses which components to change, for example Hue | Brightness = 5.
        /// </summary>
        void SetHsv(
            Vector3 from, Vector3 to,
            AnimationCurve curve, float duration,
            HsvParams paramsToChange);
    }

	public interface IDepthProperty
	{
		int Depth { get; set; } 
	}
}
