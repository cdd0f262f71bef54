using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A door the player opens or closes through its Trigger. An AI auto door opens for whoever comes
/// within AutoOpenRadius. Every enabled door is in AllDoors.
/// </summary>
public class Door : MonoBehaviour
{
    public enum EDoorType
    {
        Default,
        AiAutoDoor
    }

    public static List<Door> AllDoors = new List<Door>();

    public EDoorType DoorType;

    public Transform Trigger;

    public float AutoOpenRadius = 2f;

    public bool Opened;

    public Transform cachedTransform
    {
        get { return transform; }
    }

    private void OnEnable()
    {
        AllDoors.Add(this);
    }

    private void OnDisable()
    {
        AllDoors.Remove(this);
    }
}
