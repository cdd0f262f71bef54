using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An objective: a group of conditions that the player wins by meeting its WinConditions. Every
/// enabled group is in AllConditionGroups.
/// </summary>
public class ConditionGroup : MonoBehaviour
{
    /// <summary>One condition of a group and how it counts.</summary>
    [System.Serializable]
    public class ConditionDescription
    {
        public MonoBehaviour Condition;
        public bool ForceComplete;
        public bool Ordered;
        public bool Required = true;
        public string Epilogue;
        /// <summary>Shows the epilogue as a dialog; null shows it as text.</summary>
        public EpilogueAsDialog EpilogueDialog;
    }

    public static List<ConditionGroup> AllConditionGroups = new List<ConditionGroup>();

    public string Name;

    public string Tag = string.Empty;

    /// <summary>Whether the objectives panel tracks this group.</summary>
    public bool AllowTracking;

    public List<ConditionDescription> WinConditions = new List<ConditionDescription>();

    private void OnEnable()
    {
        AllConditionGroups.Add(this);
    }

    private void OnDisable()
    {
        AllConditionGroups.Remove(this);
    }
}
