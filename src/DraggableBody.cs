using UnityEngine;

/// <summary>
/// A body the player can drag, moved through its Rigidbody.
/// </summary>
public class DraggableBody : MonoBehaviour
{
    public Rigidbody Body;
}
