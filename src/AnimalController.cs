/// <summary>
/// An animal entity.
/// </summary>
public class AnimalController : Entity
{
}
