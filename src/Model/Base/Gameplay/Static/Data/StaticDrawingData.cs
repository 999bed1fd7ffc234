/*
 * Holds a click-count array read from JSON, one entry per drawing part.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class StaticDrawingData
    {
        [Json("c")]
        public Int32[] ClicksPerDrawingPart;
    }
}
