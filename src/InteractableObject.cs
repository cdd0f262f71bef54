using UnityEngine;

/// <summary>
/// Something in the world the player can interact with; the player calls OnInteract when they do.
/// </summary>
public class InteractableObject : MonoBehaviour
{
    public virtual void OnInteract()
    {
    }
}
