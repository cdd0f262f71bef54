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

        /// <summary>Whether the condition is met (or forced complete), and its progress, as last seen.</summary>
        public bool Met;

        public int Progress;
    }

    public static List<ConditionGroup> AllConditionGroups = new List<ConditionGroup>();

    public string Name;

    public string Tag = string.Empty;

    /// <summary>Whether the objectives panel tracks this group.</summary>
    public bool AllowTracking;

    public List<ConditionDescription> WinConditions = new List<ConditionDescription>();

    /// <summary>Set once every required win condition has been met.</summary>
    public bool Completed;

    private void OnEnable()
    {
        AllConditionGroups.Add(this);
    }

    private void OnDisable()
    {
        AllConditionGroups.Remove(this);
    }

    /// <summary>
    /// Follows the player's progress on each win condition (a collect-items one counts the items
    /// the player holds): a change raises ConditionGroupUpdated, and once every required condition
    /// is met ConditionGroupCompleted is raised, once.
    /// </summary>
    private void Update()
    {
        if (PlayerActions.Instance == null || Completed)
        {
            return;
        }
        Entity player = PlayerActions.Instance.entity;
        bool updated = false;
        bool completed = true;
        foreach (ConditionDescription condition in WinConditions)
        {
            CollectItems collect = condition.Condition as CollectItems;
            int progress = collect != null ? collect.Collected(player) : 0;
            updated |= progress != condition.Progress;
            condition.Progress = progress;
            condition.Met = condition.ForceComplete || (collect != null && progress == collect.AmountToCollect());
            completed &= condition.Met || !condition.Required;
        }
        if (updated)
        {
            GameplayEvents.ConditionGroupUpdated.Trigger(new GameplayEvents.ConditionGroupUpdatedEvent());
        }
        if (completed)
        {
            Completed = true;
            GameplayEvents.ConditionGroupCompleted.Trigger(new GameplayEvents.ConditionGroupCompletedEvent());
        }
    }
}
