/// <summary>
/// Item type whose description comes unchanged from the base item implementation.
/// </summary>
public class AmmoType : ItemBase
{
    public override string GetDescription(bool shortDescriptionOnly, ItemBase compareTo)
    {
        return base.GetDescription(shortDescriptionOnly, compareTo);
    }
}
