using UnityEngine;

/// <summary>
/// The base of the game's pop-up boxes. Instances counts the boxes open now.
/// </summary>
public class BaseBoxHandler : MonoBehaviour
{
    public static int Instances;

    protected virtual void OnEnable()
    {
        Instances++;
    }

    protected virtual void OnDisable()
    {
        Instances--;
    }
}
