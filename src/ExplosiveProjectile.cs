/// <summary>
/// A projectile whose hit reaches everything within ExplosionRadius.
/// </summary>
public class ExplosiveProjectile : Projectile
{
    public float ExplosionRadius = 5f;
}
