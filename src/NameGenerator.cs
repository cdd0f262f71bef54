using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives people names from their faction's list. A name retrieved with takeName is taken out of the
/// list, so nobody else gets it; without it, names may repeat. A faction with no names left gets
/// an empty name.
/// </summary>
[System.Serializable]
public class NameGenerator
{
    [System.Serializable]
    public class FactionNames
    {
        public Faction Faction;
        public List<string> Names = new List<string>();
    }

    public class NameDescription
    {
        public string Name;
    }

    public List<FactionNames> Factions = new List<FactionNames>();

    public NameDescription RetrieveName(Faction faction, bool takeName)
    {
        FactionNames names = Factions.Find(f => f.Faction == faction);
        if (names == null || names.Names.Count == 0)
        {
            return new NameDescription { Name = string.Empty };
        }
        int index = Random.Range(0, names.Names.Count);
        string name = names.Names[index];
        if (takeName)
        {
            names.Names.RemoveAt(index);
        }
        return new NameDescription { Name = name };
    }
}
