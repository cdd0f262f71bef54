/*
 * Tests burned settlements, the ability that burns a settlement and the flow node that spawns
 * world groups. Time is driven through TimeManager.Instance.CurrentWorldHour at 24 hours per day,
 * and the scene is advanced with Engine.Frame or Engine.Frames. The helpers build a burned group
 * with one stage per day and move the main camera away and back across a change of day.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SettlementTests : SceneTest
    {
        /// <summary>
        /// One stage is made per given day, in the order given; each visual is a child of the
        /// group.
        /// </summary>
        private static BurnedWorldGroup BurnedGroup(params int[] days)
        {
            var group = Make<BurnedWorldGroup>("Burned Settlement");
            group.BurnStages = new BurnedWorldGroup.BurnStageDesc[days.Length];
            for (int i = 0; i < days.Length; i++)
            {
                var visual = new GameObject("Stage " + i);
                visual.transform.SetParent(group.transform, false);
                group.BurnStages[i] = new BurnedWorldGroup.BurnStageDesc { Visual = visual, Day = days[i] };
            }
            return group;
        }

        /// <summary>The viewer goes far away, the day comes, and the viewer comes back.</summary>
        private static void ComeBackOnDay(int day)
        {
            // The camera goes 500 units away for one frame, the hour is changed while it is away,
            // and the next frame runs with it back at the origin where the groups stand.
            MainCameraAccessor.CameraMainTransform.position = new Vector3(500f, 0f, 0f);
            Engine.Frame();
            TimeManager.Instance.CurrentWorldHour = day * 24f;
            MainCameraAccessor.CameraMainTransform.position = Vector3.zero;
            Engine.Frame();
        }

        [Fact]
        public void BurnedSettlementShowsTheStageOfItsDayWhenTheViewerComesBackAndIsDestroyedAfterTheLast()
        {
            Player();
            var renderer = Make<DetailRenderer>();
            // The stages belong to days 2 and 5; at hour 0 the test expects the first stage to
            // show.
            var group = BurnedGroup(2, 5);
            Engine.Frames(2);
            Assert.True(group.BurnStages[0].Visual.activeSelf);
            Assert.Contains(group, BurnedWorldGroup.AllBurnedGroups);

            // The day changes while the viewer is present, and the test expects the visible stage
            // to stay as it was.
            TimeManager.Instance.CurrentWorldHour = 3 * 24f;
            Engine.Frame();
            Assert.True(group.BurnStages[0].Visual.activeSelf);
            // Day 3 is past stage 0's day 2 but not stage 1's day 5, so after the viewer comes
            // back the second visual shows.
            ComeBackOnDay(3);
            Assert.False(group.BurnStages[0].Visual.activeSelf);
            Assert.True(group.BurnStages[1].Visual.activeSelf);
            Assert.True(renderer.DetailUpdates >= 2);

            // Day 6 is past the last stage's day 5; one more frame follows before the group is
            // expected to be gone.
            ComeBackOnDay(6);
            Engine.Frame();
            // Unity's overloaded equality makes a destroyed object compare equal to null.
            Assert.True(group == null);
            Assert.DoesNotContain(group, BurnedWorldGroup.AllBurnedGroups);
        }

        [Fact]
        public void BurnedSettlementPastItsLastStageKeepsTheLastVisualWhenItMayNotBeDestroyed()
        {
            var group = BurnedGroup(2, 5);
            TimeManager.Instance.CurrentWorldHour = 10 * 24f;
            // CheckStage is called directly on day 10, with no player or camera in the scene;
            // passing false is the case where the group may not be destroyed.
            group.CheckStage(false);
            Assert.False(group.BurnStages[0].Visual.activeSelf);
            Assert.True(group.BurnStages[1].Visual.activeSelf);
        }

        [Fact]
        public void BurnSettlementBurnsOnlyAnEmptyEnemySettlementThePlayerStandsInAfterAFullHold()
        {
            var player = Player();
            var enemy = new Faction();
            player.entity.Faction = new Faction { EnemyFactions = new[] { enemy } };
            player.BurnedSettlementPrefab = Engine.CreateAsset("Burned", go => go.AddComponent<BurnedWorldGroup>().BurnStages = new BurnedWorldGroup.BurnStageDesc[0]).GetComponent<BurnedWorldGroup>();
            var settlement = Make<WorldGroup>("Settlement");
            settlement.Faction = enemy;
            // The settlement stands 80 units from the player at the origin, which is outside it;
            // at 60 units, 20 from its center, the player is inside.
            settlement.transform.position = new Vector3(80f, 0f, 0f);
            var ability = Make<BurnSettlementAbility>();
            ability.ParticleSystems = new ParticleSystem[0];
            ability.BurnTime = 2f;
            Engine.Frame();

            Assert.False(ability.CanBeUsed(player.entity));
            Assert.Equal("$BurnSettlementAbility_NotInsideSettlement".Localize(), ability.CantBeUsedReason(player.entity));

            player.transform.position = new Vector3(60f, 0f, 0f);
            settlement.Units.Units.Add(Make<Entity>("Settler"));
            Assert.False(ability.CanBeUsed(player.entity));
            Assert.Equal("$BurnSettlementAbility_Populated".Localize(), ability.CantBeUsedReason(player.entity));

            settlement.Units.Units.Clear();
            Assert.True(ability.CanBeUsed(player.entity));
            // Releasing before the hold timer is full burns nothing, so after 2.5 seconds the
            // settlement still exists.
            ability.EndUse(player.entity);
            Engine.Frames(5, 0.5f);
            Assert.True(settlement != null);

            // A full hold starts the action; six frames of 0.5 seconds give 3 seconds, more than
            // the 2 second BurnTime.
            ability.HoldTimer = ability.HoldTime;
            ability.EndUse(player.entity);
            Assert.True(player.Acting);
            Engine.Frames(6, 0.5f);
            Assert.False(player.Acting);
            Assert.True(settlement == null);
            // The burned group replaces the settlement and keeps its name and position.
            var burned = Object.FindObjectOfType<BurnedWorldGroup>();
            Assert.Equal("Settlement", burned.name);
            Assert.Equal(new Vector3(80f, 0f, 0f), burned.transform.position);
        }

        [Fact]
        public void CreateWorldGroupSpawnsTheGroupOnAFittingSpotFacingTheRoadAndReportsNullWhenNoSpotFits()
        {
            // Only the first node has a plane point, and its nearest road node is the second one,
            // whose road point (20, 0, 40) lies straight along +z from (20, 0, 0).
            Make<WorldDescription>().Nodes = new[]
            {
                new WorldDescription.NodeDescription { PlanePoints = new[] { new Vector3(20f, 0f, 0f) }, NearestRoadNode = 1 },
                new WorldDescription.NodeDescription { Center = new Vector3(0f, 0f, 500f), RoadPoints = new[] { new Vector3(20f, 0f, 40f) }, NearestRoadNode = 1 },
            };
            var bandit = Engine.CreateAsset("Bandit", go => go.AddComponent<Entity>()).GetComponent<Entity>();
            var prefab = Engine.CreateAsset("Bandits", go => go.AddComponent<WorldGroup>().Units.Units.Add(bandit)).GetComponent<WorldGroup>();
            var meat = Engine.CreateAsset("Meat", go => go.AddComponent<ItemBase>()).GetComponent<ItemBase>();
            var loot = new LootList { Items = new[] { new FishItem.ItemAmountDescriptionChance { Item = meat, Amount = 3, Chance = 1f } } };
            var node = new FlowCanvas.Nodes.CreateWorldGroup();
            node.Register();
            // Min equals Max for the unit count and the radius, so exactly 2 units are spawned at
            // radius 20.
            node.SetInput("Units", new MinMaxInt { Min = 2, Max = 2 });
            node.SetInput("Prefab", prefab);
            node.SetInput("Spawn Radius", new MinMaxFloat { Min = 20f, Max = 20f });
            node.SetInput("Loot List", loot);
            node.SetInput("Min Plane points", 1);
            node.SetInput("Place on plane point", true);
            node.SetInput("Align to nearest road", true);
            int outs = 0;
            // The counter checks that Out fires on every run, including the one that finds no
            // spot.
            node.FlowOutputs["Out"].target = f => outs++;

            node.FlowInputs["In"](new FlowCanvas.Flow());
            var group = node.GetOutput<WorldGroup>("World Group");
            Assert.Contains(group, WorldGroup.AllGroups);
            Assert.Equal(new Vector3(20f, 0f, 0f), group.Center);
            // Facing the road point along +z gives a forward z of 1, compared to 3 decimal places.
            Assert.Equal(1f, group.transform.forward.z, 3);
            Assert.Equal(2, group.Units.Units.Count);
            Assert.Equal(6, group.Units.Units[0].CountItems(meat));

            // No node has two plane points, so no spot fits and the output is null while Out still
            // fires.
            node.SetInput("Min Plane points", 2);
            node.FlowInputs["In"](new FlowCanvas.Flow());
            Assert.Null(node.GetOutput<WorldGroup>("World Group"));
            Assert.Equal(2, outs);
        }
    }
}
