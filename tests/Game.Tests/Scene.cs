/*
 * Gives every test a fresh engine, localization and empty persistent data folder, and builds a
 * player together with the world objects its LateUpdate reads. The constructor resets this state
 * before each test and Dispose resets the engine again afterwards, so objects made by one test do
 * not reach the next. Player creates the world components with Make first and only then the player
 * object that uses them.
 */
using System;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Each test starts from an empty scene and default language; tests run one at a time.</summary>
    public abstract class SceneTest : IDisposable
    {
        protected SceneTest()
        {
            Engine.Reset();
            LocalizeManager.Instance = new LocalizeManager();
            // The data folder sits in the system temp folder and is deleted recursively, so a test
            // never reads files saved by an earlier one.
            Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-data");
            if (System.IO.Directory.Exists(Application.persistentDataPath))
            {
                System.IO.Directory.Delete(Application.persistentDataPath, true);
            }
        }

        public void Dispose() => Engine.Reset();

        /// <summary>The player with the parts its LateUpdate reads, in a world with its cameras and handlers.</summary>
        internal static PlayerActions Player()
        {
            Make<WorldState>();
            Make<EnvironmentVariables>();
            Make<Ballistics.BulletHandler>();
            Make<PlayerEventsHandler>();
            Make<CharacterCamera>();
            var cameras = new GameObject("Cameras");
            // The object stays inactive until Main is assigned, because Unity runs Awake and
            // OnEnable only when the object becomes active, and the accessor's code then already
            // has a camera.
            cameras.SetActive(false);
            cameras.AddComponent<MainCameraAccessor>().Main = cameras.AddComponent<Camera>();
            cameras.SetActive(true);
            var go = new GameObject("Player");
            go.AddComponent<UnityEngine.AI.NavMeshObstacle>();
            var entity = go.AddComponent<Entity>();
            entity.Faction = new Faction();
            foreach (var status in new[] { "Stamina", "Stamina Gain", "Stamina Lose" })
            {
                // Stamina starts at 100, and its gain and loss factors start at 1.
                entity.Status.Add(new Entity.StatusVariable { Name = status, Base = status == "Stamina" ? 100f : 1f });
            }
            go.AddComponent<CharacterWeaponController>().Locomotion = go.AddComponent<CharacterLocomotion>();
            go.AddComponent<RootMotion.FinalIK.GrounderBipedIK>();
            // A single raycast point, the eyes, is placed 1.6 units above the player's origin,
            // local to the player.
            entity.RayCastPoints = new[] { new GameObject("Eyes").transform };
            entity.RayCastPoints[0].SetParent(go.transform, false);
            entity.RayCastPoints[0].localPosition = new Vector3(0f, 1.6f, 0f);
            var player = go.AddComponent<PlayerActions>();
            // The snapshot emitter is a child of the player, so it is removed together with it.
            player.SettlementSnapshot = Make<FMODUnity.StudioEventEmitter>("Settlement Snapshot", go.transform);
            return player;
        }

        /// <summary>
        /// Without a name the object takes the component's type name; a null parent leaves it at
        /// the scene root.
        /// </summary>
        protected static T Make<T>(string name = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
