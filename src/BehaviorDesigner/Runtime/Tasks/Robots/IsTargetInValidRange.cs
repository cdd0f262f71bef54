/*
 * Decides whether a ranged attack can land by comparing the distance to the seen target with the
 * weapon's range, scaled down for bows and low skill. Components are fetched once in OnAwake and
 * reused each tick; missing components, a non-ranged item or no target give Failure.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Robots
{
    [TaskCategory("Entity")]
    [TaskIcon("{SkinColor}WaitIcon.png")]
    public class IsTargetInValidRange : BehaviorDesigner.Runtime.Tasks.Conditional
    {
        private AIHumanoidSenses senses;
        private Entity entity;

        public override void OnAwake()
        {
            base.OnAwake();
            entity = GetComponent<Entity>();
            senses = GetComponent<AIHumanoidSenses> ();
        }

        public override TaskStatus OnUpdate()
        {
            if (entity == null || senses == null)
            {
                return TaskStatus.Failure;
            }

            if (!(entity.ActiveItem is RangedWeaponItem))
            {
                return TaskStatus.Failure;
            }

            var rangedWeapon = entity.ActiveItem as RangedWeaponItem;
            // Takes the larger range value; e.g. 30 on a bow becomes 20.1, then about 13.5 at
            // skill 0 or 17.1 at skill 1.
            float effectiveDist = Mathf.Max(rangedWeapon.Description.AiEffectiveRange, rangedWeapon.Description.AiEffectiveDistance.Max);
            if (rangedWeapon is BowItem)
            {//bow so shorten the effective range
                effectiveDist *= 0.67f;
            }
            // Lerp clamps Skill to 0..1.
            effectiveDist *= Mathf.Lerp(0.67f, 0.85f, entity.Skill); //lower skill shortens the effective range further
            // Enemies take priority over animals; with neither, the root of MaxValue, about
            // 1.8e19, makes the check fail for any ordinary range.
            float actualDist = float.MaxValue;
            if (senses.SeenEnemy != null)
            {
                var delta = senses.SeenEnemy.cachedTransform.position - senses.cachedTransform.position;
                actualDist = delta.sqrMagnitude;
            }
            else if (senses.SeenAnimal != null)
            {
                actualDist = (senses.SeenAnimal.cachedTransform.position - senses.cachedTransform.position).sqrMagnitude;
            }

            actualDist = Mathf.Sqrt(actualDist);

            // A target exactly at the effective distance still succeeds.
            if (actualDist > effectiveDist)
            {
                return TaskStatus.Failure;
            }
            else
            {
                return TaskStatus.Success;
            }
        }
    }

}
