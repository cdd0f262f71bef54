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

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public CharacterWeaponController characterWeaponController
    {
        get { return GetComponent<CharacterWeaponController>(); }
    }

    public CharacterLocomotion locomotion
    {
        get { return GetComponent<CharacterLocomotion>(); }
    }

    /// <summary>
    /// Stops moving and stays in the given state until it is set again. A stunned humanoid drops
    /// the item it holds.
    /// </summary>
    public void EnterRestMode(EState state)
    {
        State = state;
        Crouch = false;
        if (state == EState.Stunned && characterWeaponController != null)
        {
            characterWeaponController.HideOrDropActiveItem(true);
        }
    }

    /// <summary>Makes the humanoid from the prefab with its behaviour tree running the given tree.</summary>
    public static Entity InstantiateWithCustomTree(Entity prefab, Vector3 position, Quaternion rotation, BehaviorDesigner.Runtime.ExternalBehaviorTree tree)
    {
        Entity entity = Instantiate(prefab, position, rotation);
        BehaviorDesigner.Runtime.BehaviorTree behaviorTree = entity.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
        if (behaviorTree != null)
        {
            behaviorTree.RootTask = tree.RootTask;
        }
        return entity;
    }
}
