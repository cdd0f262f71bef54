/*
 * Behavior Designer tasks driving the Crouch flag of this object's AINavMeshHumanoid: a sequence
 * clears it when it ends, and an action mirrors the leader's crouch state each tick.
 */
namespace BehaviorDesigner.Runtime.Tasks.Robots { 

    public class HumanoidStateHandler : Sequence {

        private AINavMeshHumanoid humanoid;

        public override void OnAwake() {
            base.OnAwake();
            humanoid = GetComponent<AINavMeshHumanoid>();
        }

        public override void OnEnd()
        {
            // Clears crouch once the sequence ends; skipped if no humanoid was found on awake.
            if(humanoid != null)
                humanoid.Crouch = false;
            base.OnEnd();
        }
    }

    public class SetHumanoidCrouchState : Action {

        public SharedGameObject Leader;

        private AINavMeshHumanoid humanoid;

        public override void OnAwake() {
            base.OnAwake();
            humanoid = GetComponent<AINavMeshHumanoid>();

        }

        public override TaskStatus OnUpdate() {

            if (humanoid == null)
                return TaskStatus.Failure;
            
            // Reset first so a missing leader or weapon controller leaves the humanoid standing
            // rather than stuck in its last state.
            humanoid.Crouch = false;

            if (Leader.Value != null)
            {
                var weaponController = Leader.Value.GetComponent<CharacterWeaponController>();
                if (weaponController != null)
                    humanoid.Crouch = weaponController.Locomotion.GetCrouchState();
            }

            return TaskStatus.Running;
        }
    }
}
