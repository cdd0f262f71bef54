/// <summary>
/// Item type whose description comes unchanged from the base item implementation.
/// </summary>
public class AmmoType : ItemBase
{
    /// <summary>The most rounds of this type a character carries.</summary>
    public int MaxCarried = 30;

    public override string GetDescription(bool shortDescriptionOnly, ItemBase compareTo)
    {
        return base.GetDescription(shortDescriptionOnly, compareTo);
    }
}
