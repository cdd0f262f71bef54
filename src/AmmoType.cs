/// <summary>
/// Item type whose description comes unchanged from the base item implementation.
/// </summary>
public class AmmoType : ItemBase
{
    /// <summary>The most rounds of this type a character carries.</summary>
    public int MaxCarried = 30;

    /// <summary>What a fired round flies as, and how fast it leaves the weapon.</summary>
    public Projectile Projectile;

    public float Speed = 40f;

    public override string GetDescription(bool shortDescriptionOnly, ItemBase compareTo)
    {
        return base.GetDescription(shortDescriptionOnly, compareTo);
    }
}
