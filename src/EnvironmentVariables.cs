using Ballistics;
using UnityEngine;

/// <summary>
/// Settings of the world shared by all scripts: the flesh material of hit bodies and the costs of
/// the navigation layers for each kind of walker.
/// </summary>
public class EnvironmentVariables : MonoBehaviour
{
    [System.Serializable]
    public class NavigationLayerCostsDescription
    {
        /// <summary>Cost of each navigation layer for natives and their animals.</summary>
        public int[] Natives = new int[0];
    }

    public static EnvironmentVariables Instance;

    public BallisticMaterial FleshMaterial;

    public NavigationLayerCostsDescription NavigationLayerCosts = new NavigationLayerCostsDescription();

    private void Awake()
    {
        Instance = this;
    }
}
