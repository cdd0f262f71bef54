/*
 * Checks objective logic and the current-objective panel. The tests cover a trader condition that
 * looks for an objective delivering to the trader's requesting group, a collect-items graph node
 * set up on a hostile camp, and a panel that follows a tracked objective, minimizes, reopens and
 * locks. ObjectivePanel builds that panel from bare UI objects, and PlayerActionsTests also calls
 * it for its own objective test. Each test arranges scene objects, drives them through direct
 * calls, gameplay event triggers and Engine frames, and asserts on the resulting state.
 */
using FlowCanvas.Nodes;
using NodeCanvas.DialogueTrees;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ObjectiveTests : SceneTest
    {
        /// <summary>
        /// The objective is never handed to the condition. The first check passes only because the
        /// condition reaches the objective from the trader, through the group it was requested by.
        /// </summary>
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
            // Only the delivery type changes before this check, so setting it to Keep is what
            // turns the result false.
            collect.DeliveryType = CollectItems.EDeliveryType.Keep;
            Assert.False(condition.CheckCondition(trader));
            // With no requesting group on the trader, the condition finds nothing to match.
            trader.RequestedBy = null;
            Assert.False(condition.CheckCondition(trader));
        }

        [Fact]
        public void CollectItemsNodeSeedsAHostileGroupAndDefaultsToStealing()
        {
            // Loads the only two text keys the asserts compare. The epilogue text keeps its
            // trailing space so that it joins with the group name, giving "Steal from Camp".
            LocalizeManager.Instance.LoadCsv("\"Key\",\"English\"\n\"CollectItems_Steal\",\"Steal it\"\n\"CollectItems_StealFrom\",\"Steal from \"\n");
            var tribe = new Faction();
            var player = Player();
            player.entity.Faction = tribe;
            var group = Make<WorldGroup>("Camp");
            group.Name = "Camp";
            // The camp lists the player's faction as an enemy, and the steal texts are expected
            // under this setup.
            group.EnemyFactions = new[] { tribe };
            var guard = Make<Entity>("Guard");
            group.Units.Units.Add(guard);
            var pelt = Engine.CreateAsset("Pelt", go => go.AddComponent<ItemBase>()).GetComponent<ItemBase>();
            var node = new CollectItems_Condition { Prefab = Engine.CreateAsset("Collect", go => go.AddComponent<CollectItems>()).GetComponent<CollectItems>() };

            // Only the group and one request for 2 pelts are supplied. The remaining arguments are
            // left false or null.
            var description = node.Invoke(group, new[] { new CollectItems.ItemToCollect { Item = pelt, Amount = 2 } }, false, true, null, null, false, null, false);
            var collect = (CollectItems)description.Condition;

            // The 2 requested pelts end up carried by the camp's only unit.
            Assert.Equal(2, guard.CountItems(pelt));
            Assert.Same(group, collect.Target);
            Assert.Equal("Steal it", collect.Prologue);
            Assert.Equal("Steal from Camp", collect.Epilogue);
            // The condition the node creates is parented under the dynamic objects root. Unity's
            // == on the transforms compares the objects themselves.
            Assert.True(collect.transform.parent == DynamicObjectsRoot.Instance.Transform);
        }

        /// <summary>
        /// Adding a component to an inactive GameObject defers its Awake and OnEnable until
        /// activation. Building the whole panel while it is inactive and activating it last means
        /// the panel's start-up code sees every reference already assigned.
        /// </summary>
        internal static FeaturesControlCurrentObjective ObjectivePanel()
        {
            var panelObject = new GameObject("Current Objective");
            panelObject.SetActive(false);
            var panel = panelObject.AddComponent<FeaturesControlCurrentObjective>();
            // Makes a bare RectTransform child of the panel. SetParent with false keeps the
            // child's local values instead of its world position.
            RectTransform Rect(string name)
            {
                var rect = new GameObject(name, typeof(RectTransform));
                rect.transform.SetParent(panelObject.transform, false);
                return (RectTransform)rect.transform;
            }
            panel.MinimizeButton = Make<Button>("Minimize", panelObject.transform);
            panel.LockButton = Make<Button>("Lock", panelObject.transform);
            panel.LockImage = Make<Image>("Lock Image", panelObject.transform);
            panel.Header = Make<Text>("Header", panelObject.transform);
            panel.Content = Make<Text>("Content", panelObject.transform);
            panel.MissionDescription = Rect("Mission").gameObject;
            panel.Delimiter = Rect("Delimiter").gameObject;
            panel.Root = Rect("Root");
            // Root starts 300 by 200. The minimize check later expects its height to drop to 38.
            panel.Root.sizeDelta = new Vector2(300f, 200f);
            panel.GroupsRect = Rect("Groups");
            panel.GroupsRect.sizeDelta = new Vector2(300f, 120f);
            panel.Fitter = Make<ContentSizeFitter>("Fitter", panelObject.transform);
            panelObject.SetActive(true);
            return panel;
        }

        /// <summary>
        /// Minimizing collapses the panel. A pick-up reopens it while it is unlocked, but a
        /// condition update leaves it minimized once it is locked.
        /// </summary>
        [Fact]
        public void CurrentObjectivePanelFollowsTheTrackedGroupAndReopensUnlessLocked()
        {
            var player = Player();
            var wood = Engine.CreateAsset("Wood", go => go.AddComponent<ItemBase>()).GetComponent<ItemBase>();
            var objective = Make<ConditionGroup>("Objective");
            objective.Name = "Build a shelter";
            // Tracking is allowed before the panel exists, so the panel shows this objective as
            // soon as it activates.
            objective.AllowTracking = true;
            var collect = Make<CollectItems>("Collect");
            collect.Prologue = "Gather wood";
            collect.ItemsToCollect = new[] { new CollectItems.ItemToCollect { Item = wood, Amount = 3 } };
            objective.WinConditions.Add(new ConditionGroup.ConditionDescription { Condition = collect });
            var panel = ObjectivePanel();
            Assert.Equal("Build a shelter", panel.Header.text);
            // Each requested item is listed as its name with the carried and requested counts. The
            // player has no wood yet, so the line reads 0/3.
            Assert.Contains("Wood 0/3", panel.Content.text);

            // Minimizing sets Root's height to 38 and hides the mission description.
            panel.MinimizeButton.onClick.Invoke();
            Assert.Equal(38f, panel.Root.sizeDelta.y);
            Assert.False(panel.MissionDescription.activeSelf);
            // Giving 2 wood and raising an empty pick-up event, followed by one frame, refreshes
            // the content to 2/3 and un-minimizes the unlocked panel.
            player.entity.GiveItem(wood, 2);
            GameplayEvents.EntityPickedUpItem.Trigger(new GameplayEvents.EntityPickedUpItemEvent());
            Engine.Frame();
            Assert.Contains("Wood 2/3", panel.Content.text);
            Assert.False(panel.Minimized);
            Assert.True(panel.MissionDescription.activeSelf);

            // With the lock on, minimizing and then raising a condition-group update no longer
            // reopens the panel.
            panel.LockButton.onClick.Invoke();
            panel.MinimizeButton.onClick.Invoke();
            GameplayEvents.ConditionGroupUpdated.Trigger(new GameplayEvents.ConditionGroupUpdatedEvent());
            Engine.Frame();
            Assert.True(panel.Minimized);

            // Refreshing with the Onboarding_Start tag hides the lock button and clears the lock
            // that was set above.
            objective.Tag = "Onboarding_Start";
            panel.UpdateConitionInfo(true);
            Assert.False(panel.LockButton.gameObject.activeSelf);
            Assert.False(panel.ObjectivesLocked);
        }
    }
}
