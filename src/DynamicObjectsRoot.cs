using UnityEngine;

/// <summary>
/// The scene object under which objects spawned at run time are kept.
/// </summary>
public class DynamicObjectsRoot : MonoBehaviour
{
    private static DynamicObjectsRoot instance;

    public static DynamicObjectsRoot Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("Dynamic Objects").AddComponent<DynamicObjectsRoot>();
            }
            return instance;
        }
    }

    public Transform Transform
    {
        get { return transform; }
    }
}
