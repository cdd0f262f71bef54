using System.Text;
using UnityEngine;

/// <summary>
/// The in-game head-up display. MouseNeeded is set each frame by open UI that needs the mouse cursor.
/// </summary>
public class HUD : MonoBehaviour
{
    public static bool MouseNeeded;

    /// <summary>The mouse cursor shows while UI asked for it since the last frame; the request is then cleared.</summary>
    private void Update()
    {
        Cursor.visible = MouseNeeded;
        MouseNeeded = false;
    }

    /// <summary>
    /// The objectives of a condition group as text, a line per condition: its prologue and, with
    /// listItems, a line per item to collect with how many the entity holds. Completed conditions
    /// (met or forced complete) are left out unless showCompleted, optional ones unless showOptional.
    /// </summary>
    public static string FillConditionGroupDescription(ConditionGroup group, Entity entity, bool listItems, bool showCompleted, bool showOptional)
    {
        StringBuilder text = new StringBuilder();
        foreach (ConditionGroup.ConditionDescription condition in group.WinConditions)
        {
            CollectItems collect = condition.Condition as CollectItems;
            if (collect == null || ((condition.ForceComplete || condition.Met) && !showCompleted) || (!condition.Required && !showOptional))
            {
                continue;
            }
            text.AppendLine(collect.Prologue.Localize());
            if (listItems)
            {
                foreach (CollectItems.ItemToCollect item in collect.ItemsToCollect)
                {
                    text.AppendLine($"  {item.Item.name} {entity.CountItems(item.Item)}/{item.Amount}");
                }
            }
        }
        return text.ToString();
    }
}
