using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A living being of the world, a character or an animal: its status values (health first), the
/// bones that take more or less damage, and the centre of its body.
/// </summary>
public class Creature : SavedBehaviour
{
    [System.Serializable]
    public class StatusVariable
    {
        public string Name;
        public float Base = 100f;
        public float Current = 100f;

        public float GetPercentage()
        {
            return Base > 0f ? Current / Base : 0f;
        }
    }

    [System.Serializable]
    public class StatusList : List<StatusVariable>
    {
        public StatusVariable Find(string name)
        {
            return Find(s => s.Name == name);
        }
    }

    [System.Serializable]
    public class ImportantBone
    {
        public Transform Transform;
        public Collider Collider;
        public float DamageScale = 1f;
    }

    public ImportantBone[] ImportantBones = new ImportantBone[0];

    public StatusList Status = new StatusList();

    /// <summary>Height of the body's centre above its position.</summary>
    public float CenterHeight = 1f;

    protected StatusVariable health;

    public StatusVariable Health
    {
        get { return health; }
    }

    public Vector3 Center
    {
        get { return cachedTransform.position + Vector3.up * CenterHeight; }
    }

    public override void Awake()
    {
        base.Awake();
        health = Status.Find("Health");
        if (health == null)
        {
            health = new StatusVariable { Name = "Health" };
            Status.Add(health);
        }
    }

    public virtual void OnDestroy()
    {
    }

    public bool IsAlive()
    {
        return health.Current > 0f;
    }

    /// <summary>
    /// Takes the damage, scaled by the first important bone on the shot's line unless
    /// forceDealDamage is set; at zero health it is killed. Returns whether it was hit.
    /// </summary>
    public virtual bool TakeHit(Component from, float damage, Vector3 shootFrom, Vector3 shootDir, ref RaycastHit hit, bool forceDealDamage = false, bool triggerDeathAnimation = true)
    {
        if (!IsAlive())
        {
            return false;
        }
        if (!forceDealDamage)
        {
            foreach (ImportantBone bone in ImportantBones)
            {
                if (bone.Collider != null && bone.Collider.Raycast(new Ray(shootFrom, shootDir), out RaycastHit boneHit, 8192f))
                {
                    hit = boneHit;
                    damage *= bone.DamageScale;
                    break;
                }
            }
        }
        health.Current -= damage;
        if (health.Current <= 0f)
        {
            health.Current = 0f;
            Killed(from);
        }
        return true;
    }

    protected virtual void Killed(Component from)
    {
    }
}
