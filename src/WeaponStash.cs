/// <summary>
/// Marks a weapon stash as a point of interest and adds no state or behaviour of its own.
/// </summary>
public class WeaponStash : PointOfInterest {
}
