using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class TreeElement
    {
        [JsonAttribute("i")] public int TypeId;
        /// <summary>
        /// Each arrow links this element to a parent type; the list is empty, not null, by default.
        /// </summary>
        [JsonAttribute(".a")] public List<TreeElementArrow> Arrows = new List<TreeElementArrow>();
        [JsonAttribute("x")] public int X;
        [JsonAttribute("y")] public int Y;
        /// <summary>
        /// The drawn pieces of the cell (lines and corners to its neighbours), as Part flags.
        /// </summary>
        [JsonAttribute("e")] public Part Elements;
    }

    public class TreeElementArrow
    {
        [JsonAttribute("e")] public ArrowDirection Direction;
        /// <summary>
        /// Names the parent by type id, matching another element's TypeId.
        /// </summary>
        [JsonAttribute("p")] public int ParentTypeId;
    }
}
