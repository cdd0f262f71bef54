using UnityEngine;

/// <summary>
/// Something an entity knows how to do. The player holds the ability button to use it:
/// HoldTimer grows while it is held, and EndUse runs on release if CanBeUsed allowed it.
/// </summary>
public class Ability : MonoBehaviour
{
    /// <summary>The resource path the ability is loaded from; known abilities are matched by it.</summary>
    public string ResourcePath;

    public float HoldTime = 1f;

    [HideInInspector]
    public float HoldTimer;

    public virtual bool CanBeUsed(Entity entity)
    {
        return true;
    }

    public virtual string CantBeUsedReason(Entity entity)
    {
        return string.Empty;
    }

    public virtual bool EndUse(Entity entity)
    {
        return false;
    }

    public float HoldPercentage()
    {
        return HoldTime > 0f ? Mathf.Clamp01(HoldTimer / HoldTime) : 1f;
    }
}
