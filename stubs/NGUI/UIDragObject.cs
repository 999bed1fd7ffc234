// Stand-in for the NGUI interface kit: UIDragObject, which names the object that dragging this
// one moves.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
    public Transform target;
}
