/*
 * Flag a push search sets on a locked group's parent.
 */
using UnityEngine;

public class LockedBoxes : MonoBehaviour
{
    public bool IsVisited;
}
