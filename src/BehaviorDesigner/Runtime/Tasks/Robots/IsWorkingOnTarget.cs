/*
 * Behaviour-tree condition that succeeds when the requesting WorldGroup targets another group, an
 * item or an animal. It fails otherwise, including when OnAwake found no Entity.
 */
using UnityEngine;


namespace BehaviorDesigner.Runtime.Tasks.Robots
{
	[TaskCategory("Entity")]
	[TaskIcon("{SkinColor}WaitIcon.png")]
	public class IsWorkingOnTarget : Conditional
	{
		private Entity entity;


		public override void OnAwake()
		{
			base.OnAwake();
			entity = GetComponent<Entity>();
		}


		public override void OnStart()
		{
			base.OnStart();
		}


		public override TaskStatus OnUpdate()
		{
			if (entity == null)
			{
				return TaskStatus.Failure;
			}
			// A requester that is not a WorldGroup casts to null and fails.
			WorldGroup worldGroup = entity.RequestedBy as WorldGroup;
			if (worldGroup != null && (worldGroup.Target is WorldGroup || worldGroup.Target is ItemBase || worldGroup.Target is AnimalController))
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
