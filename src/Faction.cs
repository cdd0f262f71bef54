using UnityEngine;

/// <summary>
/// A faction of the world's people. EnemyFactions are the factions it is hostile to.
/// </summary>
public class Faction : ScriptableObject
{
    public Faction[] EnemyFactions = new Faction[0];
}
