using UnityEngine;

/// <summary>
/// Points a part of an animal (a collider on a bone) to the animal itself.
/// </summary>
public class AnimalReference : MonoBehaviour
{
    public AnimalController Parent;
}
