using System;
using UnityEngine;

/// <summary>
/// The tribe tab of the features menu. SquadController holds the hooks through which a captured
/// entity joins the player's squads; they stay null until a squad controller sets them.
/// </summary>
public class FeaturesTribeControl : MonoBehaviour
{
    public static FeaturesTribeControl Instance;

    public static class SquadController
    {
        public static Func<bool> CanAddToSquads;

        public static Action<Entity> AddToSquads;
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
