using UnityEngine;

/// <summary>
/// Lets the player choose their totem animal. A feat is a bonus named by its Tag (such as
/// "Health"); a custom feat is one rolled for a single animal rather than taken from a list.
/// </summary>
public class TotemAnimalSelector : MonoBehaviour
{
    public class FeatDescription
    {
        public string Tag;
    }

    public class CustomFeatDescription : FeatDescription
    {
    }
}
