using UnityEngine;

/// <summary>
/// A weapon. Using it strikes along the owner's facing: the first entity other than the owner
/// within Reach takes Damage.
/// </summary>
public class WeaponItem : ItemBase
{
    public float Damage = 25f;

    public float Reach = 2f;

    public override void Use(Entity owner, bool aiming)
    {
        base.Use(owner, aiming);
        Vector3 origin = owner.cachedTransform.position + Vector3.up;
        Vector3 direction = owner.cachedTransform.forward;
        foreach (RaycastHit hit in Physics.RaycastAll(origin, direction, Reach, ~0))
        {
            Entity target = hit.transform.GetComponentInParent<Entity>();
            if (target != null && target != owner)
            {
                RaycastHit targetHit = hit;
                target.TakeHit(owner, Damage, origin, direction, ref targetHit);
                return;
            }
        }
    }
}
