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
        public void StunProjectileStunsTheHumanoidWhoseWeakBoneIsHit()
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

            var shot = Make<StunProjectile>();
            typeof(StunProjectile).GetMethod("OnCollide", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(shot, new object[] { head.transform, head.transform.position });
            GameplayEvents.EntityStunned.Unsubscribe(onStun);

            Assert.Equal(AINavMeshHumanoid.EState.Stunned, humanoid.State);
            Assert.Same(target, stunnedEntity);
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
            var task = new FindWeaponContainer { returnedPosition = new SharedVector3(), foundContainer = new SharedGameObject(), lookForAmmo = new SharedBool(), lookForHeals = new SharedBool() };

            Assert.Equal(TaskStatus.Success, task.Tick(seeker.gameObject));
            Assert.Same(container.gameObject, task.foundContainer.Value);

            container.transform.position = new Vector3(100f, 0f, 0f);
            Assert.Equal(TaskStatus.Failure, task.Tick(seeker.gameObject));
        }
    }
}
