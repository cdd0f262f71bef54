/// <summary>
/// Melee weapon whose Use passes owner and aiming flag to the base.
/// </summary>
public class MeleeWeaponItem : WeaponItem
{
	public override void Use(Entity owner, bool aiming)
	{
		base.Use(owner, aiming);
	}
}
