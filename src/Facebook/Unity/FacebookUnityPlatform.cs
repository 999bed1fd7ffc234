/*
 * Lists the runtime platforms the SDK tells apart, with Unknown as zero.
 */
using UnityEngine;

namespace Facebook.Unity
{
    internal enum FacebookUnityPlatform
    {
        Unknown = 0,
        Android = 1,
        IOS = 2,
        WebGL = 3,
        WebPlayer = 4
    }
}
