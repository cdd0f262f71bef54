using Ballistics;
using UnityEngine;

/// <summary>
/// Spawns the hit effect of a material where a shot lands, facing out of the surface.
/// </summary>
public static class DefaultBallisticObject
{
    public static GameObject CreateImpactObject(RaycastHit hit, BallisticMaterial material)
    {
        return BulletHandler.instance.CreateHitObjectAt(hit.point, hit.normal, material);
    }
}
