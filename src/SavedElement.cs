/*
 * Marks a scene object as the player or a box for snapshots.
 */
using UnityEngine;

public class SavedElement : MonoBehaviour
{
    public enum Type
    {
        Box,
        Player
    }

    public Type type;
}
