/*
 * Holds the two hide modes, Open and Closed; Open is zero and the default.
 */
using UnityEngine;


namespace PrefabEvolution
{
    public enum PrefabHideMode
    {
        Open,
        Closed
    }
}
