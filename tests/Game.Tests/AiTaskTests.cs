/*
 * Ticks single behavior-tree tasks, and one small tree, on hand-built scene objects and checks the
 * status each reports. Between ticks only one thing changes, such as the group's mode, its target
 * or the enemy's distance, so each assertion ties a result to one condition. The last test runs a
 * hosted script over frames. Its dynamic variables stay with the owning ExternalScript, and its
 * static ones reach a blackboard shared with other ExternalScripts once some owner has created the
 * variable.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Robots;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AiTaskTests : SceneTest
    {
        /// <summary>
        /// Makes a humanoid whose Entity belongs to the given group. UID 1 matters: the first test
        /// shows GroupHasAreaBounds failing for the same camp once UID is 5.
        /// </summary>
        private static Entity GroupMember(WorldGroup group)
        {
            var entity = Make<AINavMeshHumanoid>("Member").gameObject.AddComponent<Entity>();
            entity.UID = 1;
            entity.RequestedBy = group;
            return entity;
        }

        [Fact]
        public void MemberCrouchesWithItsLeaderOnlyWhileItsGroupIsHeldInCamp()
        {
            var group = Make<WorldGroup>("Camp");
            group.Mode = WorldGroup.EMode.Camp;
            group.ForceCurrentMode = true;
            var member = GroupMember(group);
            var leader = Make<CharacterWeaponController>("Leader");
            leader.Locomotion = leader.gameObject.AddComponent<CharacterLocomotion>();
            leader.Locomotion.Crouching = true;
            var tree = member.gameObject.AddComponent<BehaviorTree>();
            // While the group camps, the tree reports Running and the member copies the leader's
            // Crouching. Once the group travels, the tree reports Failure and Crouch is cleared.
            tree.RootTask = new HumanoidStateHandler { Children = { new GroupHasAreaBounds(), new SetHumanoidCrouchState { Leader = leader.gameObject } } };
            var humanoid = member.GetComponent<AINavMeshHumanoid>();

            Engine.Frame();
            Assert.Equal(TaskStatus.Running, tree.LastStatus);
            Assert.True(humanoid.Crouch);

            group.Mode = WorldGroup.EMode.Travel;
            Engine.Frame();
            Assert.Equal(TaskStatus.Failure, tree.LastStatus);
            Assert.False(humanoid.Crouch);

            group.Mode = WorldGroup.EMode.Camp;
            // The mode is back on Camp and only UID changes, so this Failure comes from the
            // member's UID.
            member.UID = 5;
            Assert.Equal(TaskStatus.Failure, new GroupHasAreaBounds().Tick(member.gameObject));
        }

        [Fact]
        public void MemberWorksOnATargetOnlyWhenItsGroupHasOne()
        {
            var group = Make<WorldGroup>("Raiders");
            var member = GroupMember(group);
            Assert.Equal(TaskStatus.Failure, new IsWorkingOnTarget().Tick(member.gameObject));
            group.Target = Make<WorldGroup>("Village");
            Assert.Equal(TaskStatus.Success, new IsWorkingOnTarget().Tick(member.gameObject));
            // A plain Entity as target counts the same as no target; only a WorldGroup makes the
            // member work on it.
            group.Target = Make<Entity>("Stranger");
            Assert.Equal(TaskStatus.Failure, new IsWorkingOnTarget().Tick(member.gameObject));
        }

        [Fact]
        public void TargetIsInRangeWithinTheWeaponsSkillScaledRangeAndABowReachesLess()
        {
            var shooter = Make<AIHumanoidSenses>("Shooter").gameObject.AddComponent<Entity>();
            shooter.Skill = 1f;
            var senses = shooter.GetComponent<AIHumanoidSenses>();
            senses.SeenEnemy = Make<Entity>("Enemy");
            senses.SeenEnemy.transform.position = new Vector3(80f, 0f, 0f);
            // One task is ticked at several distances. With skill 1 and AiEffectiveRange 100, the
            // rifle reaches 80 but not 90. The bow, with the same range, reaches 50 but not 60.
            // With no ActiveItem, even 80 fails.
            var task = new IsTargetInValidRange();
            Assert.Equal(TaskStatus.Failure, task.Tick(shooter.gameObject));

            var rifle = Make<RangedWeaponItem>("Rifle");
            rifle.Description.AiEffectiveRange = 100f;
            shooter.ActiveItem = rifle;
            Assert.Equal(TaskStatus.Success, task.Tick(shooter.gameObject));
            senses.SeenEnemy.transform.position = new Vector3(90f, 0f, 0f);
            Assert.Equal(TaskStatus.Failure, task.Tick(shooter.gameObject));

            var bow = Make<BowItem>("Bow");
            bow.Description.AiEffectiveRange = 100f;
            shooter.ActiveItem = bow;
            senses.SeenEnemy.transform.position = new Vector3(50f, 0f, 0f);
            Assert.Equal(TaskStatus.Success, task.Tick(shooter.gameObject));
            senses.SeenEnemy.transform.position = new Vector3(60f, 0f, 0f);
            Assert.Equal(TaskStatus.Failure, task.Tick(shooter.gameObject));
        }

        /// <summary>Each frame a coin more, and autumn in the shared season where there is one.</summary>
        private class TraderScript : BaseExternalScript
        {
            private readonly DynamicVariable<int> gold = new DynamicVariable<int>("Gold");
            private readonly StaticVariable<string> season = new StaticVariable<string>("Season");

            private void Update()
            {
                // Reading gold converts it to its current int, which is 0 before the first write,
                // so two frames leave 2 in the owner's dynamic blackboard.
                gold.Value = gold + 1;
                // No Season key exists on the owner's static blackboard, so the write creates none
                // and Season keeps reading null.
                season.Value = "Autumn";
            }

            public string Season => season;
        }

        [Fact]
        public void HostedScriptVariablesWriteTheirOwnBlackboardOrTheSharedOneWhereTheVariableExists()
        {
            var owner = Make<ExternalScript>();
            var script = owner.gameObject.AddComponent<TraderScript>();
            Engine.Frames(2);
            Assert.Equal(2, owner.DynamicBlackboard.GetValue<int>("Gold"));
            Assert.Null(script.Season);
            Assert.False(owner.StaticBlackboard.variables.ContainsKey("Season"));

            var other = Make<ExternalScript>();
            // Once a second owner creates Season, the first script sees it. The write then lands
            // on that owner, while that owner's Gold stays 0 because dynamic variables belong to
            // their own owner.
            other.StaticBlackboard.SetValue("Season", "Summer");
            try
            {
                Assert.Equal("Summer", script.Season);
                Engine.Frame();
                Assert.Equal("Autumn", other.StaticBlackboard.GetValue<string>("Season"));
                Assert.Equal(0, other.DynamicBlackboard.GetValue<int>("Gold"));
            }
            finally
            {
                // Removed in finally, so even a failed assertion leaves the shared blackboard
                // without Season, the state this test starts from.
                other.StaticBlackboard.variables.Remove("Season");
            }
        }
    }
}
