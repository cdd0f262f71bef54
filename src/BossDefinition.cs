/*
 * Spawns a leader and escort units at a randomly chosen world node point once the game day reaches
 * a minimum that depends on difficulty, and then tracks those units. Awake registers the instance
 * in the static Bosses list and subscribes to kill and capture events. OnEnable starts the
 * TryToCreate search unless the boss is already created, and it also starts UpdateLoop.
 * TryToCreate filters candidates by node type, NavMesh sampling, world group containment, player
 * distance and PointFitLimitations, then Create spawns the units. The save hooks store the units
 * as scene ids and resolve them again on load; CheckRemoveEntity grants the reward once every
 * member is gone.
 */
using System;
using BehaviorDesigner.Runtime;
using BNG;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Random = UnityEngine.Random;

public class BossDefinition : SavedBehaviour
{
    /// <summary>
    /// Registry of the live instances: Awake adds each one and OnDestroy removes it.
    /// PointFitLimitations scans it to count bosses that are spawning or spawned and to find the
    /// nearest of them.
    /// </summary>
    public static List<BossDefinition> Bosses = new List<BossDefinition>();
    
    [Serializable]
    public class SettingsDescription
    {
        /// <summary>
        /// Active only while the boss is both created and discovered, and inactive before creation
        /// (see ToggleDiscoveredStatus).
        /// </summary>
        public UnityEngine.GameObject[] DiscoveredObjects;
        /// <summary>
        /// Active only while the boss is created but not yet discovered, and inactive before
        /// creation.
        /// </summary>
        public UnityEngine.GameObject[] NotDiscoveredObjects;
        public UnitDescription[] Leader;
        /// <summary>
        /// Target escort size: Create spawns MaxEscort minus the current Escort count, so units
        /// that already exist count against it.
        /// </summary>
        public int MaxEscort;
        public UnitDescription[] Escort;
        public RewardDescription Reward;
        
        /// <summary>
        /// When set, UpdatePosition stops moving the boss object after its units. While this
        /// GameObject is active, UpdateLoop keeps the boss alive even after every member is gone.
        /// </summary>
        public Transform Visual;
        
        [HideInInspector]
        public int kJsonIgnore = -1;
        
        public int SpawnDelay = 15;
        /// <summary>
        /// Passed per unit to DistanceBasedLogicManager.AddElement together with 1.33 times itself;
        /// for example, 300 gives a second distance of 399.
        /// </summary>
        public float Visibility = 300;
        /// <summary>
        /// UpdateLoop calls Discover when the player comes within this range. A value of 1 or less
        /// turns off discovery by distance.
        /// </summary>
        public float DiscoverDistance = 250;
        public SettlementSetupPreset.LimitationsDescription Limitations = new SettlementSetupPreset.LimitationsDescription();
        
        /// <summary>
        /// Base minimum day. TryToCreate adds ExtraSpawnDayPerDifficulty twice on difficulty 0 and
        /// once on difficulty 1; with 15 and 3 that gives day 21, day 18, or day 15 on any other
        /// difficulty.
        /// </summary>
        public int SpawnDay = 15;
        public int ExtraSpawnDayPerDifficulty = 3;
        
        [Serializable]
        public class UnitDescription
        {
            /// <summary>
            /// A random entry becomes the unit's name. An empty array, or an empty chosen string,
            /// falls back to the faction name generator.
            /// </summary>
            public string[] Names;
            /// <summary>
            /// When set, the unit is spawned through InstantiateWithCustomTree with this tree;
            /// otherwise the prefab is plainly instantiated.
            /// </summary>
            public BehaviorDesigner.Runtime.ExternalBehaviorTree BehaviorTree;
            public Entity[] Prefabs;
            public WorldGroup.ItemAmountDescription[] Items;
            /// <summary>
            /// When non-empty, a random preset is applied to the unit's CharacterCustomization.
            /// </summary>
            public string[] PresetOverride;
        }
        
        [Serializable]
        public class RewardDescription
        {
            /// <summary>
            /// Skill points granted once every member is killed or captured. A value of 0 or below
            /// skips both the reward and the win message.
            /// </summary>
            public int SP;
        }
    }
    
    public SettingsDescription Settings;
    
    /// <summary>
    /// True only while the Create coroutine runs, and not serialized. PointFitLimitations counts
    /// such bosses so that bosses spawning at the same time still keep apart.
    /// </summary>
    [NonSerialized]
    public bool Creating;
    /// <summary>
    /// Set at the end of Create; discovery, the reward and self-destruction all require it.
    /// </summary>
    public bool Created;
    public bool Discovered;
    public bool RewardGiven;
    
    public Entity Leader;
    public List<Entity> Escort = new List<Entity>();

    private ExternalScript externalScript;
    
    [Serializable]
    public class SavedData
    {
        public string Leader;
        public string[] Escort;
    }
    
    /// <summary>
    /// Scene-id snapshot of the units, filled in OnWillSave and resolved in OnSaveGameLoaded
    /// instead of keeping direct entity references.
    /// </summary>
    public SavedData Save;
    
    public override void Awake()
    {
        base.Awake();
     
        // Both handlers are removed in OnDestroy, so a destroyed boss no longer reacts to these
        // events.
        GameplayEvents.EntityKilled.Subscribe(EntityKilled);
        GameplayEvents.EntityCaptured.Subscribe(EntityCaptured);
        
        externalScript = GetComponent<ExternalScript>();
        if (externalScript != null)
        {
            // Stores this component under the "BossDefinition" key on the attached
            // ExternalScript's static blackboard; this is skipped when there is no ExternalScript.
            externalScript.StaticBlackboard.SetValue("BossDefinition", this);
        }
        
        Bosses.Add(this);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        
        // A boss restored as created does not spawn again. Because disabling the object stops its
        // coroutines, every enable restarts the search and the loop.
        if (!Created) StartCoroutine(TryToCreate());
        
        ToggleDiscoveredStatus();
        
        StartCoroutine(UpdateLoop());
    }

    public void ToggleDiscoveredStatus()
    {
        // Clears a Discovered flag that was set before creation, so discovery can only hold once
        // the units exist.
        Discovered &= Created;
        
        if (Created)
        {
            foreach (var obj in Settings.DiscoveredObjects)
            {
                if (obj.activeSelf != Discovered) obj.SetActive(Discovered);
            }
    
            foreach (var obj in Settings.NotDiscoveredObjects)
            {
                if (obj.activeSelf != !Discovered) obj.SetActive(!Discovered);
            }
        }
        else
        {
            foreach (var obj in Settings.DiscoveredObjects)
            {
                if (obj.activeSelf) obj.SetActive(false);
            }
    
            foreach (var obj in Settings.NotDiscoveredObjects)
            {
                if (obj.activeSelf) obj.SetActive(false);
            }
        }
    }

    public override void OnWillSave(ResourceBasedBehaviour[] resourceBasedBehaviours)
    {
        base.OnWillSave(resourceBasedBehaviours);
        
        // Parents the leader and escort under the dynamic objects root for the duration of the
        // save; OnGameWasSaved detaches them again.
        SetNewRoot(DynamicObjectsRoot.Instance.Transform);

        Save = new SavedData();
        
        // An empty id records that there is no leader.
        Save.Leader = Leader == null ? string.Empty : Leader.SceneId;
        
        // Null entries are dropped, and a null list saves as an empty array.
        Save.Escort = Escort?.Where(t => t != null).Select(t => t.SceneId).ToArray() ?? new string[0];
    }

    /// <summary>
    /// Passing null moves the units back to the scene root.
    /// </summary>
    public void SetNewRoot(Transform newRoot)
    {
        if (Leader != null)
        {
            Leader.cachedTransform.parent = newRoot;
        }

        if (Escort != null)
        {
            foreach (var entity in Escort)
            {
                entity.cachedTransform.parent = newRoot;
            }
        }
    }

    public override void OnGameWasSaved()
    {
        base.OnGameWasSaved();
        
        SetNewRoot(null);
    }

    public override void OnSaveGameLoaded(ResourceBasedBehaviour[] resourceBasedBehaviours)
    {
        base.OnSaveGameLoaded(resourceBasedBehaviours);

        // Drops references from before the load so that only entities resolved from the save
        // remain.
        Leader = null;
        Escort.Clear();
        
        if (Save != null)
        {
            Leader = resourceBasedBehaviours.FindWithSceneId<Entity>(Save.Leader);
    
            if (Save.Escort != null && Save.Escort.Length > 0)
            {
                Escort.AddRange(Save.Escort.Select(t => resourceBasedBehaviours.FindWithSceneId<Entity>(t)));
            }
        }
        
        // After the references are resolved, the boss position is re-synced to its units, the
        // marker objects are refreshed, and the units are detached from any root, as after a save.
        UpdatePosition();
        
        ToggleDiscoveredStatus();
        
        // Has effect only when Visual is set: it re-runs the detail randomizers at the current
        // position.
        UpdateVisual(cachedTransform.position);
        
        SetNewRoot(null);
    }

    private void OnDestroy()
    {
        Bosses.Remove(this);
        GameplayEvents.EntityKilled.Unsubscribe(EntityKilled);
        GameplayEvents.EntityCaptured.Unsubscribe(EntityCaptured);
    }

    private void EntityKilled(GameplayEvents.EntityKilledEvent e)
    {
        CheckRemoveEntity(e.Entity);
    }

    private void EntityCaptured(GameplayEvents.EntityCapturedEvent e)
    {
        CheckRemoveEntity(e.Entity);
    }

    /// <summary>
    /// Receives every kill and capture in the game, so an entity that is not a member changes
    /// nothing here. The reward needs a created boss with no leader, an empty escort, SP above 0
    /// and no earlier grant; the boss's own Name is used first for the message, otherwise the first
    /// configured leader name.
    /// </summary>
    private void CheckRemoveEntity(Entity entity)
    {
        if (entity == Leader)
        {
            Leader = null;
        }
        
        Escort.Remove(entity);
        
        if (Created && Leader == null && Escort.Count == 0 && Settings.Reward.SP > 0 && !RewardGiven)
        {
            string name = string.Empty;
            
            if (!string.IsNullOrEmpty(Name))
            {
                name = Name.Localize();
            }
            else if (Settings.Leader.Length > 0 && Settings.Leader[0].Names.Length > 0 
                                                && !string.IsNullOrEmpty(Settings.Leader[0].Names[0]))
            {
                name = Settings.Leader[0].Names[0].Localize();
            }
            
            WorldState.Instance.AddSpAndKarma(Settings.Reward.SP, 0, name);
            
            InformationalScreen.Instance.AddMessage($"{name} Won", InformationalScreen_InGame.EMessageSize.Large);
            // Prevents a second grant when later events arrive with the group still empty.
            RewardGiven = true;
        }
    }

    public void Discover()
    {
        Discovered = true;
        ToggleDiscoveredStatus();
        // Raised on every call, including calls on a boss that is already discovered.
        GameplayEvents.BossDiscovered.Trigger(new GameplayEvents.BossDiscoveredEvent(){Boss = this});
    }

    IEnumerator UpdateLoop()
    {
        while (true)
        {
            // Each pass waits a random 480 to 960 frames before the discovery check, then 12 to 24
            // frames before re-syncing the position, then 12 frames before the cleanup check. The
            // random waits spread the work of several bosses over different frames.
            yield return YieldExtensions.WaitForFrames(Random.Range(480, 960));
            
            if (Created && !Discovered && Settings.DiscoverDistance > 1)
            {
                var distance = Vector3.Distance(PlayerActions.Instance.cachedTransform.position, cachedTransform.position);
                if (distance <= Settings.DiscoverDistance)
                {
                    Discover();
                }
            }
            
            yield return YieldExtensions.WaitForFrames(Random.Range(12, 24));

            UpdatePosition();
            
            yield return YieldExtensions.WaitForFrames(12);

            // With every member gone and no active Visual, the whole boss object is destroyed; an
            // active Visual keeps it in the scene.
            if (Created && Escort.Count == 0 && Leader == null)
            {
                if (Settings.Visual == null || !Settings.Visual.gameObject.activeSelf)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Without a Visual, the boss object follows the leader or, failing that, the first escort.
    /// With no units left it stays where it is.
    /// </summary>
    public void UpdatePosition()
    {
        if (Settings.Visual == null)
        {
            if (Leader != null)
            {
                cachedTransform.position = Leader.cachedTransform.position;
            }
            else if (Escort != null && Escort.Count > 0)
            {
                cachedTransform.position = Escort[0].cachedTransform.position;
            }
        }
    }

    /// <summary>
    /// Coroutine version of the spot search that checks one random node per frame, up to
    /// maxIterations times. It applies the limits before NavMesh sampling and requires the point to
    /// lie outside any world group and at least 512 units from the player. It calls success with
    /// the point, or calls fail once every try is used up.
    /// </summary>
    public IEnumerator TryToFindSpot(SettlementSetupPreset.LimitationsDescription limitations, Action<Vector3> success, Action fail,
        int maxIterations = 128)
    {
        while (maxIterations-- > 0)
        {
            yield return YieldExtensions.WaitForEndOfFrame;
        
            var n = WorldDescription.Instance.Nodes.RandomElement();
            if (!IsValidNode(n, limitations)) continue;

            var p = GetPointFromNode(n, limitations);

            if (!PointFitLimitations(limitations, p)) continue;
            
            if (!NavMesh.SamplePosition(p, out var hit, 512, NavMesh.AllAreas)) continue;

            p = hit.position;
            
            var wg = WorldGroup.WorldGroup_FindNearest(null, p, true);
            if (wg == null || !wg.ContainsPoint(p))
            {
                if (Vector3.Distance(p, PlayerActions.Instance.cachedTransform.position) < 512f) continue;
                
                success?.Invoke(p);
                yield break;
            }
        }

        fail?.Invoke();
    }

    /// <summary>
    /// Counts the bosses that are spawning or spawned and finds the nearest one, but only when a
    /// spacing or count limit is set; otherwise it passes 0 and 0. Bosses at 30 and 40 units give
    /// squared distances of 900 and 1600, which become 30. With no bosses the distance stays
    /// float.MaxValue. A boss still searching has neither flag set, so it is not compared with
    /// itself.
    /// </summary>
    private static bool PointFitLimitations(SettlementSetupPreset.LimitationsDescription limitations, Vector3 p)
    {
        var similars = 0;
        var closestDistanceSqrd = 0f;
        if (limitations.MinDistanceToSimilar > 0 || limitations.MaxExisting > 0)
        {
            closestDistanceSqrd = float.MaxValue;
            foreach (var boss in Bosses)
            {
                if (!boss.Creating && !boss.Created) continue;

                var distSqrd = (boss.cachedTransform.position - p).sqrMagnitude;
                if (distSqrd < closestDistanceSqrd)
                {
                    closestDistanceSqrd = distSqrd;
                }
                ++similars;
            }

            if (similars > 0)
            {
                closestDistanceSqrd = Mathf.Sqrt(closestDistanceSqrd);
            }
        }
        return limitations.Fits(p, similars, closestDistanceSqrd);
    }

    /// <summary>
    /// Each pass tests one candidate point and waits a random number of frames after a rejection.
    /// The loop ends once Create has set Created.
    /// </summary>
    IEnumerator TryToCreate()
    {
        while (!Created)
        {
            // Makes no attempt while a saved world state is loading.
            if (WorldState.LoadingWorldState)
            {
                yield return YieldExtensions.WaitForFrames(Random.Range(3, 60));
                continue;
            }

            yield return YieldExtensions.WaitForFrames(Random.Range(3, 30));

            if (WorldDescription.Instance == null || MainCameraAccessor.CameraMain == null)
            {
                yield return YieldExtensions.WaitForFrames(Random.Range(3, 10));
                continue;
            }

            var minDay = Settings.SpawnDay;
            if (WorldState.Instance.SelectedSpawnDifficulty == 0)
            {
                minDay += Settings.ExtraSpawnDayPerDifficulty * 2;
            }
            else if (WorldState.Instance.SelectedSpawnDifficulty == 1)
            {
                minDay += Settings.ExtraSpawnDayPerDifficulty;
            }
            // Before the minimum day, waits a longer 150 to 300 frames before checking again.
            if (TimeManager.Instance.CurrentDay < minDay)
            {
                yield return YieldExtensions.WaitForFrames(Random.Range(150, 300));
                continue;
            }

            var n = WorldDescription.Instance.Nodes.RandomElement();
            if (!IsValidNode(n, Settings.Limitations))
            {
                yield return YieldExtensions.WaitForFrames(Random.Range(3, 10));
                continue;
            }

            var p = GetPointFromNode(n, Settings.Limitations);
            
            yield return YieldExtensions.WaitForFrames(Random.Range(3, 10));

            // Snaps the point to the nearest NavMesh position within 512 units and rejects it if
            // there is none.
            if (!NavMesh.SamplePosition(p, out var hit, 512, NavMesh.AllAreas))
            {
                yield return YieldExtensions.WaitForFrames(Random.Range(3, 10));
                continue;
            }

            p = hit.position;
            
            yield return YieldExtensions.WaitForEndOfFrame;
            
            var wg = WorldGroup.WorldGroup_FindNearest(null, p, true);
            // Rejects points inside an existing world group.
            if (wg != null && wg.ContainsPoint(p))
            {
                continue;
            }

            yield return YieldExtensions.WaitForEndOfFrame;
            
            // Rejects points closer than 512 units to the player.
            if (Vector3.Distance(p, PlayerActions.Instance.cachedTransform.position) < 512f)
            {
                yield return YieldExtensions.WaitForFrames(32);
                continue;
            }

            if (!PointFitLimitations(Settings.Limitations, p))
            {
                yield return YieldExtensions.WaitForFrames(Random.Range(3, 10));
                continue;
            }
            
            yield return YieldExtensions.WaitForEndOfFrame;
            
            UpdateVisual(p);
            
            // Runs Create to completion inside this loop, after which Created ends it.
            yield return Create(p);
        }
    }

    /// <summary>
    /// Moves the boss object to the spawn point and re-randomizes the detail objects under it; does
    /// nothing without a Visual.
    /// </summary>
    private void UpdateVisual(Vector3 p)
    {
        if (Settings.Visual != null)
        {
            cachedTransform.position = p;
            foreach (var detailsRandomizer in cachedTransform.GetComponentsInChildren<DetailObjectsRandomizer>())
            {
                detailsRandomizer.UpdateDetails(false);
            }
        }
    }

    /// <summary>
    /// Spawns the leader only if there is none and tops the escort up to MaxEscort, waiting 100
    /// frames between spawns. For example, MaxEscort 4 with 1 existing escort spawns 3 more, and a
    /// negative remainder spawns none.
    /// </summary>
    IEnumerator Create(Vector3 position)
    {
        Creating = true;

        if (Leader == null)
        {
            Leader = CreateUnit(Settings.Leader.RandomElement(), position);
            UpdatePosition();
            yield return YieldExtensions.WaitForFrames(100);
        }
        
        var escortLeft = Settings.MaxEscort - Escort.Count;
        for (var i = 0; i < escortLeft; i++)
        {
            Escort.Add(CreateUnit(Settings.Escort.RandomElement(), position));
            yield return YieldExtensions.WaitForFrames(100);
        }
        
        Created = true;
        
        ToggleDiscoveredStatus();
        GameplayEvents.BossCreated.Trigger(new GameplayEvents.BossCreatedEvent(){Boss = this});
        
        Creating = false;
    }
    
    Entity CreateUnit(SettingsDescription.UnitDescription unitDescription, Vector3 position)
    {
        Entity entity = null;
        if (unitDescription.BehaviorTree != null)
        {
            entity = AINavMeshHumanoid.InstantiateWithCustomTree(unitDescription.Prefabs.RandomElement(),
                position, Quaternion.identity, tree: unitDescription.BehaviorTree);
        }
        else
        {
            entity = Instantiate(unitDescription.Prefabs.RandomElement(), position, Quaternion.identity);
        }

        var n = string.Empty;
        if (unitDescription.Names.Length > 0)
        {
            n = unitDescription.Names.RandomElement();
        }
        if (string.IsNullOrEmpty(n))
        {
            n = WorldState.Instance.Names.RetrieveName(entity.Faction, false).Name;
        }

        entity.Name = n;
        
        foreach (var item in unitDescription.Items)
        {
            var gItem = entity.GiveItem(item.Item, item.Amount);
            
            if (gItem is RangedWeaponItem wi)
            {
                // Ranged weapons start with a full magazine.
                wi.Description.CurrentBullets = wi.Description.MaxBullets;
            }
        }

        if (unitDescription.PresetOverride.Length > 0)
        {
            entity.GetComponent<CharacterCustomization>().ApplyPreset(unitDescription.PresetOverride.RandomElement(), new System.Random());
        }
        
        // Registers the unit for distance-based logic using Visibility and 1.33 times Visibility.
        DistanceBasedLogicManager.Instance.AddElement(entity, Settings.Visibility, Settings.Visibility * 1.33f);
        
        return entity;
    }
    
    /// <summary>
    /// True only when the node has at least one point of the preset's place type; any other place
    /// type returns false.
    /// </summary>
    public static bool IsValidNode(WorldDescription.NodeDescription n, SettlementSetupPreset.LimitationsDescription limitations)
    {
        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType._RoadPoint &&
            n.RoadPoints.Length > 0)
        {
            return true;
        }

        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType._WaterPoint &&
            n.WaterPoints.Length > 0)
        {
            return true;
        }

        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType._5x5 && n._5x5Points.Length > 0)
        {
            return true;
        }

        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType._3x3 && n._3x3Points.Length > 0)
        {
            return true;
        }

        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType.Plane && n.PlanePoints.Length > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns a random point of the matching type. It returns Vector3.zero when there is none,
    /// which is why the callers run IsValidNode first.
    /// </summary>
    public static Vector3 GetPointFromNode(WorldDescription.NodeDescription n,
        SettlementSetupPreset.LimitationsDescription limitations)
    {
        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType._RoadPoint &&
            n.RoadPoints.Length > 0)
        {
            return n.RoadPoints.RandomElement();
        }

        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType._WaterPoint &&
            n.WaterPoints.Length > 0)
        {
            return n.WaterPoints.RandomElement();
        }

        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType._5x5 && n._5x5Points.Length > 0)
        {
            return n._5x5Points.RandomElement();
        }

        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType._3x3 && n._3x3Points.Length > 0)
        {
            return n._3x3Points.RandomElement();
        }

        if (limitations.PlaceType == SettlementSetupPreset.LimitationsDescription.EPreferredPlaceType.Plane && n.PlanePoints.Length > 0)
        {
            return n.PlanePoints.RandomElement();
        }

        return Vector3.zero;
    }
}
