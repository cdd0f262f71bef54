/// <summary>
/// A bow: a ranged weapon that the AI shoots from closer by.
/// </summary>
public class BowItem : RangedWeaponItem
{
}
