using UnityEngine;

/// <summary>
/// A shot in flight. Each frame it moves by its velocity; the first collider on the way that is
/// not its emitter's stops it, and OnCollide handles the hit.
/// </summary>
public class Projectile : MonoBehaviour
{
    public Entity EntityEmitter;

    public Vector3 Velocity;

    public bool collided;

    /// <summary>Every enabled projectile; a landed one that CanBePickedUp gives back a round of its AmmoType.</summary>
    public static System.Collections.Generic.List<Projectile> AllProjectiles = new System.Collections.Generic.List<Projectile>();

    public bool CanBePickedUp;

    public AmmoType AmmoType;

    /// <summary>The damage a hit deals; a projectile that only stuns deals none.</summary>
    public float Damage;

    private void OnEnable()
    {
        AllProjectiles.Add(this);
    }

    private void OnDisable()
    {
        AllProjectiles.Remove(this);
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    private void Update()
    {
        if (collided)
        {
            return;
        }
        Vector3 step = Velocity * Time.deltaTime;
        foreach (RaycastHit hit in Physics.RaycastAll(cachedTransform.position, step, step.magnitude, ~0))
        {
            if (EntityEmitter != null && hit.transform.IsChildOf(EntityEmitter.cachedTransform))
            {
                continue;
            }
            cachedTransform.position = hit.point;
            OnCollide(hit.transform, hit.point);
            return;
        }
        cachedTransform.position += step;
    }

    /// <summary>The creature struck takes Damage on the emitter's behalf; then the projectile lies still.</summary>
    protected virtual void OnCollide(Transform hit, Vector3 point)
    {
        Creature creature = hit.GetComponentInParent<Creature>();
        if (creature != null && Damage > 0f)
        {
            RaycastHit creatureHit = default(RaycastHit);
            creature.TakeHit(EntityEmitter, Damage, point - Velocity.normalized, Velocity.normalized, ref creatureHit);
        }
        collided = true;
        Velocity = Vector3.zero;
    }
}
