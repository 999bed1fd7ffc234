/*
 * Declares the generic callback that receives a finished result implementing IResult.
 */
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
