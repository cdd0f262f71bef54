/*
 * Exercises combat and item code on objects built per test: a stun projectile, a weapon-container
 * search task, a prisoner wagon lock, a melee strike and localized item descriptions. Paths that
 * are hard to reach are called directly, such as StunProjectile's non-public OnCollide through
 * reflection and the lock through OnInteract. Results are read back from component state, raised
 * events and InformationalScreen messages.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Robots;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CombatTests : SceneTest
    {
        [Fact]
        public void StunProjectileStunsTheHumanoidWhoseWeakBoneIsHitAndNothingOnAWall()
        {
            Make<WorldState>();
            var target = Make<Entity>("Target");
            var humanoid = target.gameObject.AddComponent<AINavMeshHumanoid>();
            var head = new GameObject("Head");
            head.transform.SetParent(target.transform, false);
            target.ImportantBones = new[] { new Entity.ImportantBone { Transform = head.transform, DamageScale = 2f } };
            Entity stunnedEntity = null;
            System.Action<GameplayEvents.EntityStunnedEvent> onStun = e => stunnedEntity = e.Entity;
            GameplayEvents.EntityStunned.Subscribe(onStun, false);

            var onCollide = typeof(StunProjectile).GetMethod("OnCollide", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var wall = new GameObject("Wall").transform;
            // A hit on a transform that is not one of the target's ImportantBones stuns no one,
            // even at the head's position.
            onCollide.Invoke(Make<StunProjectile>(), new object[] { wall, head.transform.position });
            Assert.Null(stunnedEntity);
            Assert.NotEqual(AINavMeshHumanoid.EState.Stunned, humanoid.State);

            var shot = Make<StunProjectile>();
            onCollide.Invoke(shot, new object[] { head.transform, head.transform.position });
            GameplayEvents.EntityStunned.Unsubscribe(onStun);

            Assert.Equal(AINavMeshHumanoid.EState.Stunned, humanoid.State);
            Assert.Same(target, stunnedEntity);
            // The projectile that struck the bone marks itself as collided.
            Assert.True(shot.collided);
        }

        [Fact]
        public void FindWeaponContainerFindsAContainerInRangeHoldingAWeapon()
        {
            var seeker = Make<Entity>("Seeker");
            var container = Make<ItemContainer>("Chest");
            container.transform.position = new Vector3(10f, 0f, 0f);
            var rifle = Make<RangedWeaponItem>("Rifle");
            container.AvailableItems.Add(new WorldGroup.ItemAmountDescription { Item = rifle, Amount = 1 });
            // Every shared variable gets an instance so the task has somewhere to write;
            // foundContainer is read back below.
            var task = new FindWeaponContainer { returnedPosition = new SharedVector3(), foundContainer = new SharedGameObject(), lookForAmmo = new SharedBool(), lookForHeals = new SharedBool() };

            Assert.Equal(TaskStatus.Success, task.Tick(seeker.gameObject));
            Assert.Same(container.gameObject, task.foundContainer.Value);

            container.transform.position = new Vector3(100f, 0f, 0f);
            // The same chest moved from 10 to 100 lies outside the search.
            Assert.Equal(TaskStatus.Failure, task.Tick(seeker.gameObject));
        }
    
        private static (WagonLockInteractableObject, WorldGroup) PrisonerWagon(int prisoners)
        {
            var group = Make<WorldGroup>("Convoy");
            group.Prisoners = prisoners;
            // CreateAsset yields a GameObject, so the prisoner prefab carries both
            // AINavMeshHumanoid and Entity.
            group.PrisonerPrefabs = new[] { Engine.CreateAsset("Prisoner", go => go.AddComponent<AINavMeshHumanoid>()).AddComponent<Entity>() };
            var wagon = Make<WagonControllerEx>("Wagon", group.transform);
            wagon.VisualPart = wagon.transform;
            wagon.WagonPrisoners = prisoners;
            // The lambda sets the key's Name, which later fills the {0} in the localized "Needs
            // {0}" message.
            wagon.JailKeyItem = Engine.CreateAsset("Jail Key", go => go.AddComponent<ItemBase>().Name = "Jail Key").GetComponent<ItemBase>();
            var wagonLock = Make<WagonLockInteractableObject>("Lock", wagon.transform);
            wagonLock.Wagon = wagon;
            return (wagonLock, group);
        }

        [Fact]
        public void WagonLockOpenedWithTheKeyFreesEveryPrisoner()
        {
            var player = Player();
            var (wagonLock, group) = PrisonerWagon(2);
            player.entity.GiveItem(wagonLock.Wagon.JailKeyItem, 1);

            wagonLock.OnInteract();

            Assert.Equal(0, player.entity.CountItems(wagonLock.Wagon.JailKeyItem));
            Assert.Equal(0, wagonLock.Wagon.WagonPrisoners);
            Assert.Equal(0, group.Prisoners);
            // Freed prisoners appear as humanoids under the group, one per prisoner, each in State
            // None.
            var freed = group.GetComponentsInChildren<AINavMeshHumanoid>();
            Assert.Equal(2, freed.Length);
            Assert.All(freed, h => Assert.Equal(AINavMeshHumanoid.EState.None, h.State));
            Assert.False(wagonLock.gameObject.activeSelf);
        }

        [Fact]
        public void WagonLockStaysShutWithoutTheKeyOrWithNoPrisoners()
        {
            var player = Player();
            LocalizeManager.Instance.LoadCsv("\"Key\",\"English\"\n\"WagonLock_OpenCage\",\"Needs {0}\"\n\"WagonLock_UnableInteract\",\"Empty\"\n");
            var (wagonLock, _) = PrisonerWagon(1);
            wagonLock.OnInteract();
            var (emptyLock, _) = PrisonerWagon(0);
            // The player holds no key, yet the empty wagon reports "Empty", so the prisoner count
            // is checked before the key.
            emptyLock.OnInteract();

            Assert.Equal(1, wagonLock.Wagon.WagonPrisoners);
            Assert.True(wagonLock.gameObject.activeSelf);
            // The messages follow the call order, with the CSV texts and the key's Name filled in.
            Assert.Equal(new[] { "Needs Jail Key", "Empty" }, InformationalScreen.Instance.Messages.ConvertAll(m => m.Text));
        }
    
        [Fact]
        public void MeleeWeaponStrikesTheEntityInFrontOfItsOwner()
        {
            var owner = Make<Entity>("Owner");
            var target = Make<Entity>("Target");
            target.transform.position = new Vector3(0f, 0f, 1.5f);
            target.gameObject.AddComponent<BoxCollider>().center = Vector3.up;
            var axe = Make<MeleeWeaponItem>("Axe");
            axe.Damage = 30f;

            axe.Use(owner, false);

            // Health starts at 100, so one strike of Damage 30 leaves 70, and the owner's own
            // health is untouched.
            Assert.Equal(70f, target.Status.Find("Health").Current);
            Assert.Equal(100f, owner.Status.Find("Health").Current);
        }

        [Fact]
        public void ItemDescriptionsAreLocalizedAndAFishSaysNothingOnceThePlayerDied()
        {
            LocalizeManager.Instance.LoadCsv("\"Key\",\"English\"\n\"Arrow\",\"Arrow\"\n\"Arrow_Desc\",\"Flies far\"\n\"Trout_Desc\",\"A river fish\"\n");
            var arrow = Make<AmmoType>();
            // The "$" marks a key looked up in the loaded CSV; for example, "$Arrow_Desc" comes
            // back as "Flies far".
            arrow.Name = "$Arrow";
            arrow.BasicDescription = "$Arrow_Desc";
            var trout = Make<FishItem>();
            trout.BasicDescription = "$Trout_Desc";
            var world = Make<WorldState>();

            Assert.Equal("Arrow", arrow.GetDescription(true, null));
            // Passing a fish as the second argument leaves the arrow's description unchanged.
            Assert.Equal("Flies far", arrow.GetDescription(false, trout));
            Assert.Equal("A river fish", trout.GetDescription(false, null));
            world.PlayerDied = true;
            Assert.Equal(string.Empty, trout.GetDescription(true, null));
        }
    }
}
