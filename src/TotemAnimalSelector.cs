using UnityEngine;

/// <summary>
/// Lets the player choose their totem animal. A feat is a bonus named by its Tag (such as
/// "Health"); a custom feat is one rolled for a single animal rather than taken from a list.
/// </summary>
public class TotemAnimalSelector : MonoBehaviour
{
    public static TotemAnimalSelector Instance;

    /// <summary>Opens the selector from its resource unless it is open already.</summary>
    public static void Show()
    {
        if (Instance == null)
        {
            Instance = (Instantiate(Resources.Load("UI/Totem Animal Selector")) as GameObject).GetComponent<TotemAnimalSelector>();
        }
    }

    public class FeatDescription
    {
        public string Tag;
    }

    public class CustomFeatDescription : FeatDescription
    {
    }
}
