using UnityEngine;

/// <summary>
/// Moves a humanoid entity over the navigation mesh and keeps its state: active, resting in a
/// state such as stunned or captured, and whether it crouches.
/// </summary>
public class AINavMeshHumanoid : MonoBehaviour
{
    public enum EState
    {
        None,
        Active,
        Stunned,
        Captured
    }

    public EState State = EState.Active;

    public bool Crouch;

    public Entity Entity
    {
        get { return GetComponent<Entity>(); }
    }

    /// <summary>Stops moving and stays in the given state until it is set again.</summary>
    public void EnterRestMode(EState state)
    {
        State = state;
        Crouch = false;
    }
}
