/*
 * Declares a result type for a graph call, holding either a list of objects or a texture.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }

        Texture2D Texture { get; }
    }
}
