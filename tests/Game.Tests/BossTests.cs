/*
 * Runs BossDefinition through spawning, discovery, spot search, reward, and save and load. The
 * world is minimal: one WorldDescription node whose plane points are the candidate spots. Boss
 * returns an inactive definition with one leader and one escort description, so each test can set
 * flags or settings before activating it. Game events are watched by a local handler that is
 * unsubscribed before the assertions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BossTests : SceneTest
    {
        private static Entity Unit(string name) => Engine.CreateAsset(name, go => go.AddComponent<Entity>()).GetComponent<Entity>();

        internal static BossDefinition Boss(int maxEscort = 1, int rewardSP = 0)
        {
            var go = new GameObject("Boss");
            // Returned still inactive; callers activate it once their own setup is done.
            go.SetActive(false);
            var boss = go.AddComponent<BossDefinition>();
            boss.Settings = new BossDefinition.SettingsDescription
            {
                DiscoveredObjects = new GameObject[0],
                NotDiscoveredObjects = new GameObject[0],
                Leader = new[] { new BossDefinition.SettingsDescription.UnitDescription { Names = new[] { "Red Fang" }, Prefabs = new[] { Unit("Leader") }, Items = new WorldGroup.ItemAmountDescription[0], PresetOverride = new string[0] } },
                Escort = new[] { new BossDefinition.SettingsDescription.UnitDescription { Names = new[] { "Guard" }, Prefabs = new[] { Unit("Escort") }, Items = new WorldGroup.ItemAmountDescription[0], PresetOverride = new string[0] } },
                MaxEscort = maxEscort,
                SpawnDay = 0,
                Reward = new BossDefinition.SettingsDescription.RewardDescription { SP = rewardSP },
            };
            return boss;
        }

        private static void World(params Vector3[] planePoints)
        {
            Player();
            WorldState.Instance.SelectedSpawnDifficulty = 2;
            Make<WorldDescription>().Nodes = new[] { new WorldDescription.NodeDescription { PlanePoints = planePoints } };
        }

        [Fact]
        public void BossSpawnsItsLeaderAndEscortOnAFreeSpotFarFromThePlayer()
        {
            World(new Vector3(1000f, 0f, 0f));
            BossDefinition created = null;
            System.Action<GameplayEvents.BossCreatedEvent> onCreated = e => created = e.Boss;
            GameplayEvents.BossCreated.Subscribe(onCreated);
            var boss = Boss();
            boss.gameObject.SetActive(true);
            Engine.Frames(400);
            GameplayEvents.BossCreated.Unsubscribe(onCreated);

            Assert.Same(boss, created);
            Assert.True(boss.Created);
            // The leader takes its name from the Settings Names, and the single escort matches
            // MaxEscort 1. The boss stands on the node's only plane point.
            Assert.Equal("Red Fang", boss.Leader.Name);
            Assert.Single(boss.Escort);
            Assert.Equal(new Vector3(1000f, 0f, 0f), boss.cachedTransform.position);

            // With a prefab registered under this path, Instance gives the one BossManager in the
            // scene, parented to the dynamic objects root.
            Resources.Register("Prefabs/Boss Manager", Engine.CreateAsset("Boss Manager", go => go.AddComponent<BossManager>()));
            var manager = BossManager.Instance;
            Assert.Same(Object.FindObjectOfType<BossManager>(), manager);
            Assert.Same(DynamicObjectsRoot.Instance.Transform, manager.transform.parent);
        }

        [Fact]
        public void BossIsDiscoveredOnlyOnceCreatedAndWhenThePlayerComesNear()
        {
            World(new Vector3(1000f, 0f, 0f));
            var boss = Boss();
            var marker = new GameObject("Marker");
            var unknown = new GameObject("Unknown");
            boss.Settings.DiscoveredObjects = new[] { marker };
            boss.Settings.NotDiscoveredObjects = new[] { unknown };
            // Set before activation to show that activation clears it and hides both object sets.
            boss.Discovered = true;
            boss.gameObject.SetActive(true);
            Assert.False(boss.Discovered);
            Assert.False(marker.activeSelf || unknown.activeSelf);

            Engine.Frames(400);
            Assert.True(boss.Created);
            Assert.False(marker.activeSelf);
            // Once created but not discovered, only the not-discovered objects show. They keep
            // showing through another 1000 frames while the player stays far from the boss at
            // 1000.
            Assert.True(unknown.activeSelf);
            Engine.Frames(1000);
            Assert.False(boss.Discovered);

            BossDefinition discovered = null;
            System.Action<GameplayEvents.BossDiscoveredEvent> onDiscovered = e => discovered = e.Boss;
            GameplayEvents.BossDiscovered.Subscribe(onDiscovered);
            // At 800 the player is 200 from the boss, close enough for discovery. This raises
            // BossDiscovered and swaps which object set is active.
            PlayerActions.Instance.transform.position = new Vector3(800f, 0f, 0f);
            Engine.Frames(1000);
            GameplayEvents.BossDiscovered.Unsubscribe(onDiscovered);
            Assert.Same(boss, discovered);
            Assert.True(marker.activeSelf);
            Assert.False(unknown.activeSelf);
        }

        [Fact]
        public void BossSpotIsRefusedInsideAGroupNearThePlayerOrBeyondTheLimit()
        {
            World();
            Make<WorldGroup>("Village").transform.position = new Vector3(2000f, 0f, 0f);
            var other = Boss();
            // This created boss at 3000 counts toward MaxExisting. It is active so it can host the
            // search coroutines, since Unity starts none on the inactive boss.
            other.Created = true;
            other.cachedTransform.position = new Vector3(3000f, 0f, 0f);
            other.gameObject.SetActive(true);
            var boss = Boss();
            var limitations = new SettlementSetupPreset.LimitationsDescription { MaxExisting = 1 };
            bool found = false, failed = false;
            System.Collections.IEnumerator Search(params Vector3[] points)
            {
                found = failed = false;
                // Each search clears both flags and replaces the node's points, so every assertion
                // sees only its own search.
                WorldDescription.Instance.Nodes[0].PlanePoints = points;
                return boss.TryToFindSpot(limitations, p => found = true, () => failed = true, 4);
            }

            Assert.False(BossDefinition.IsValidNode(new WorldDescription.NodeDescription(), limitations));
            foreach (var refused in new[] { new Vector3(3000f, 0f, 500f), new Vector3(2000f, 0f, 10f), new Vector3(100f, 0f, 0f) })
            {
                // The point 500 from the other boss is refused with MaxExisting 1, and below it is
                // accepted with 2. The point (2000, 0, 10) lies 10 from the village.
                limitations.MaxExisting = refused.z == 500f ? 1 : 0;
                other.StartCoroutine(Search(refused));
                Engine.Frames(10);
                Assert.True(failed && !found, refused.ToString());
            }
            limitations.MaxExisting = 2;
            other.StartCoroutine(Search(new Vector3(3000f, 0f, 500f)));
            Engine.Frames(10);
            Assert.True(found);
        }

        [Fact]
        public void BossRewardComesOnceEveryMemberIsKilledOrCaptured()
        {
            World();
            var boss = Boss(rewardSP: 5);
            boss.Created = true;
            boss.gameObject.SetActive(true);
            boss.Leader = Make<Entity>("Leader");
            boss.Escort.Add(Make<Entity>("Escort"));

            // Killing the leader alone pays nothing. Capturing the last escort completes the set
            // and pays 5 SP, and a later kill of an outside entity adds nothing.
            GameplayEvents.EntityKilled.Trigger(new GameplayEvents.EntityKilledEvent { Entity = boss.Leader });
            Assert.Equal(0, WorldState.Instance.SP);
            GameplayEvents.EntityCaptured.Trigger(new GameplayEvents.EntityCapturedEvent { Entity = boss.Escort[0] });
            GameplayEvents.EntityKilled.Trigger(new GameplayEvents.EntityKilledEvent { Entity = Make<Entity>("Stranger") });

            Assert.Equal(5, WorldState.Instance.SP);
            Assert.True(boss.RewardGiven);
            // Exactly one message is shown, so the reward is announced once.
            Assert.Equal("Red Fang Won", InformationalScreen.Instance.Messages.Single().Text);
        }

        [Fact]
        public void BossUnitsAreFoundAgainAfterSaveAndLoad()
        {
            World();
            var boss = Boss();
            boss.Created = true;
            var leader = Make<Entity>("Leader");
            var escort = Make<Entity>("Escort");
            leader.transform.position = new Vector3(5f, 0f, 5f);
            boss.Leader = leader;
            boss.Escort.Add(escort);

            boss.OnWillSave(new ResourceBasedBehaviour[0]);
            // Saving moves the leader under the dynamic objects root, and by the end of loading it
            // is unparented again.
            Assert.True(leader.transform.parent == DynamicObjectsRoot.Instance.Transform);
            boss.OnGameWasSaved();
            boss.Leader = null;
            boss.Escort.Clear();
            // The loaded list puts the escort before the leader, yet each is found in its own
            // role. The boss also moves to the leader's position (5, 0, 5).
            boss.OnSaveGameLoaded(new ResourceBasedBehaviour[] { escort, leader });

            Assert.Same(leader, boss.Leader);
            Assert.Same(escort, boss.Escort.Single());
            Assert.Equal(leader.transform.position, boss.cachedTransform.position);
            Assert.True(leader.transform.parent == null);
        }
    }
}
