/// <summary>
/// Something that decides whether its map icons are shown on the world map.
/// </summary>
public interface IVisibleOnMapSource
{
    bool IsVisibleOnMap();
}
