/*
 * Succeeds when the agent's entity was requested by a WorldGroup that is the target-delivery
 * destination of any CollectItems win condition, scanning every group in
 * ConditionGroup.AllConditionGroups and stopping at the first match.
 */
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.DialogueTrees
{

    [Category("Objective")]
    [Description("Check trade condition from group")]
    public class HasTraderCondition : ConditionTask
    {

        protected override bool OnCheck()
        {
            var entity = agent.GetComponentInParent<Entity>();
            if (entity == null)
                return false; //scripter is not a npc

            // A requester that is not a WorldGroup becomes null here and fails the check.
            var workgroup = entity.RequestedBy as WorldGroup;
            if (workgroup == null)
                return false; //not a workgroup

            foreach (var group in ConditionGroup.AllConditionGroups)
            {
                foreach (var condition in group.WinConditions)
                {
                    if (condition.Condition is CollectItems)
                    {
                        var colItem = condition.Condition as CollectItems;
                        // A CollectItems objective aimed at this group with another delivery type
                        // does not count.
                        if (colItem.Target == workgroup && colItem.DeliveryType == CollectItems.EDeliveryType.Target)
                            return true;
                    }
                }
            }

            return false;
        }
    }
}
