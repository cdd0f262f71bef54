using UnityEngine;

/// <summary>
/// Base of the game's world objects. The engine messages go through virtual methods so kinds can
/// extend them; LateUpdate runs OnLateUpdate. The distance-based manager calls OnLodManagerEnable,
/// and the save system calls the save hooks with every saved behaviour of the world.
/// </summary>
public class ResourceBasedBehaviour : MonoBehaviour
{
    public string Name;

    public string SceneId;

    /// <summary>A behaviour made at run time gets its own scene id when it wakes.</summary>
    public virtual void Awake()
    {
        if (string.IsNullOrEmpty(SceneId))
        {
            SceneId = System.Guid.NewGuid().ToString();
        }
    }

    public virtual void Start()
    {
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }

    public void LateUpdate()
    {
        OnLateUpdate();
    }

    public virtual void OnLateUpdate()
    {
    }

    public virtual void OnLodManagerEnable()
    {
    }

    /// <summary>After a load, once every saved behaviour has read its state.</summary>
    public virtual void OnPostLoad(ResourceBasedBehaviour[] resourceBasedBehaviours)
    {
    }

    public virtual void OnWillSave(ResourceBasedBehaviour[] resourceBasedBehaviours)
    {
    }

    public virtual void OnGameWasSaved()
    {
    }

    public virtual void OnSaveGameLoaded(ResourceBasedBehaviour[] resourceBasedBehaviours)
    {
    }
}
