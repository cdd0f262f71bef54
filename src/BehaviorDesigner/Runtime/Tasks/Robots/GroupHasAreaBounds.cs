/*
 * Behavior-tree condition that caches the character's group and a skip flag once in OnStart, then
 * succeeds in OnUpdate only while that group is forced into camp mode.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Robots
{
    [TaskDescription("Does group has area bounds?")]
    [TaskCategory("World Group")]
    [TaskIcon("{SkinColor}WaitIcon.png")]
    public class GroupHasAreaBounds : Conditional
    {
        private AINavMeshHumanoid humanoid;
        private Entity entity;
        private WorldGroup worldGroup;
        bool ignoreBounds = false;

        public override void OnStart()
        {
            base.OnStart();
            if (transform && gameObject)
            {
                humanoid = GetComponent<AINavMeshHumanoid>();
                if (humanoid != null)
                {
                    entity = humanoid.Entity;
                    if (entity != null)
                    {
                        worldGroup = entity.RequestedBy as WorldGroup;
                        // UID 10 gives 10 % 5 == 0, so this task fails on every update; UID 12
                        // gives 2 and checks the group.
                        ignoreBounds = (entity.UID % 5) == 0;
                    }
                }
            }
        }

        public override TaskStatus OnUpdate()
        {
            // A missing humanoid, entity or WorldGroup requester leaves worldGroup null, so the
            // check fails.
            if (!ignoreBounds && worldGroup != null && worldGroup.ForceCurrentMode && worldGroup.Mode == WorldGroup.EMode.Camp)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
