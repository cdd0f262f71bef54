using FlowCanvas.Nodes;
using NodeCanvas.DialogueTrees;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ObjectiveTests : SceneTest
    {
        [Fact]
        public void HasTraderConditionNeedsAnObjectiveDeliveringToTheAgentsGroup()
        {
            var group = Make<WorldGroup>("Traders");
            var trader = Make<Entity>("Trader");
            trader.RequestedBy = group;
            var objective = Make<ConditionGroup>("Objective");
            var collect = Make<CollectItems>("Collect");
            collect.Target = group;
            objective.WinConditions.Add(new ConditionGroup.ConditionDescription { Condition = collect });
            var condition = new HasTraderCondition();

            Assert.True(condition.CheckCondition(trader));
            collect.DeliveryType = CollectItems.EDeliveryType.Keep;
            Assert.False(condition.CheckCondition(trader));
            trader.RequestedBy = null;
            Assert.False(condition.CheckCondition(trader));
        }

        [Fact]
        public void CollectItemsNodeSeedsAHostileGroupAndDefaultsToStealing()
        {
            LocalizeManager.Instance.LoadCsv("\"Key\",\"English\"\n\"CollectItems_Steal\",\"Steal it\"\n\"CollectItems_StealFrom\",\"Steal from \"\n");
            var tribe = new Faction();
            var player = Make<PlayerActions>("Player");
            player.entity = player.gameObject.AddComponent<Entity>();
            player.entity.Faction = tribe;
            var group = Make<WorldGroup>("Camp");
            group.Name = "Camp";
            group.EnemyFactions = new[] { tribe };
            var guard = Make<Entity>("Guard");
            group.Units.Units.Add(guard);
            var pelt = Engine.CreateAsset("Pelt", go => go.AddComponent<ItemBase>()).GetComponent<ItemBase>();
            var node = new CollectItems_Condition { Prefab = Engine.CreateAsset("Collect", go => go.AddComponent<CollectItems>()).GetComponent<CollectItems>() };

            var description = node.Invoke(group, new[] { new CollectItems.ItemToCollect { Item = pelt, Amount = 2 } }, false, true, null, null, false, null, false);
            var collect = (CollectItems)description.Condition;

            Assert.Equal(2, guard.CountItems(pelt));
            Assert.Same(group, collect.Target);
            Assert.Equal("Steal it", collect.Prologue);
            Assert.Equal("Steal from Camp", collect.Epilogue);
            Assert.True(collect.transform.parent == DynamicObjectsRoot.Instance.Transform);
        }
    }
}
