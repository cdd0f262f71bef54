/*
 * Replaces damage with stuns through two OnCollide overrides. The area version scans the global
 * entity list for anything within ExplosionRadius of the projectile, while the direct version
 * checks only the struck entity's high-damage bones. Each stun puts the humanoid into its Stunned
 * rest mode, fires EntityStunned with the emitter as source, and records a statistic at the
 * emitter's position.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

//==============================================================================
/// <summary>
/// An explosive projectile that doesn't do damage, but rather stuns all nearby entities and
/// takes their weapons away.
/// </summary>
//==============================================================================

public class StunExplosiveProjectile : ExplosiveProjectile
{
    //--------------------------------------------------------------------------
    protected override void OnCollide(Transform hit, Vector3 point)
    {
        // Base handling runs before the stun pass here; StunProjectile runs it afterwards.
        base.OnCollide(hit, point);

        for (int i = 0; i < Entity.AllEntities.Count; ++i)
        {
            Entity entity = Entity.AllEntities[i];
            // Distance is a full 3D magnitude from the projectile itself, not the impact point, so
            // the area is a sphere.
            float distance = (entity.cachedTransform.position - cachedTransform.position).magnitude;
            
            // Inclusive check: with a radius of 5, an entity at exactly 5 units is stunned.
            // Entities without a humanoid component are skipped.
            if (distance <= ExplosionRadius)
            {
                // No mounts yet, but there probably will be at some point.
                if (entity.AINavMeshHumanoid != null)
                {
                    entity.AINavMeshHumanoid.EnterRestMode(AINavMeshHumanoid.EState.Stunned);
                    GameplayEvents.EntityStunned.Trigger(new GameplayEvents.EntityStunnedEvent {Entity = entity, Source = EntityEmitter});

                    if (!WorldState.Instance.PlayerDied && EntityEmitter != null)
                    {
                        Statistics.Add("player:StunnedHuman", EntityEmitter.cachedTransform.position);
                    }
                }
            }
        }
    }
}

//==============================================================================
/// <summary>
/// A single-shot projectile that stuns the entity it hits, stopping them in their tracks and making them weaponless.
/// </summary>
//==============================================================================

public class StunProjectile : Projectile
{
    //--------------------------------------------------------------------------
    protected override void OnCollide(Transform hit, Vector3 point)
    {
        Entity entity = hit.GetComponentInParent<Entity>();

        if (entity != null)
        {
            for (int i = 0; i < entity.ImportantBones.Length; ++i)
            {
                Entity.ImportantBone bone = entity.ImportantBones[i];
                // Only bones with DamageScale above 1 count; a bone at exactly 1.0 is ignored.
                if (bone.DamageScale <= 1.0f)
                {
                    continue;
                }

                float distSqrd = (bone.Transform.position - point).sqrMagnitude;
                // Squared distances avoid a square root: 0.33² is about 0.1089, so an impact 0.3
                // units away (0.09) stuns.
                if (bone.Transform == hit || distSqrd <= Util.Square(0.33f))
                {
                    // No mounts yet, but there probably will be at some point.
                    if (entity.AINavMeshHumanoid != null)
                    {
                        entity.AINavMeshHumanoid.EnterRestMode(AINavMeshHumanoid.EState.Stunned);
                        GameplayEvents.EntityStunned.Trigger(new GameplayEvents.EntityStunnedEvent {Entity = entity, Source = EntityEmitter});

                        if (!WorldState.Instance.PlayerDied && EntityEmitter != null)
                        {
                            Statistics.Add("player:StunnedHuman", EntityEmitter.cachedTransform.position);
                        }
                    }

                    // Breaks even for a non-humanoid, so one hit yields at most one stun.
                    break; // No need to check the rest of them.
                }

            }
        }

        // Base collision handling runs only after the stun check.
        base.OnCollide(hit, point);
    }
}
