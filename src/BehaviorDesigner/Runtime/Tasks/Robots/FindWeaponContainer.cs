/*
 * Behaviour-tree condition that scans storage containers, then dead bodies, within the search
 * radius and succeeds on the first one holding an item that IsValidItem accepts. On success it
 * writes that object and its position to the shared outputs. OnAwake caches the Entity component,
 * which IsValidItem reads to match ammunition against carried weapons. Each update shuffles both
 * lists, so repeated runs can pick different matches. Failure leaves the outputs unchanged.
 */
using UnityEngine;


namespace BehaviorDesigner.Runtime.Tasks.Robots
{
	[TaskCategory("Entity")]
	[TaskIcon("{SkinColor}WaitIcon.png")]
	public class FindWeaponContainer : Conditional
	{
		/// <summary>
		/// The radius is squared once per update (64 gives 4096), so distances compare without a
		/// square root.
		/// </summary>
		public SharedFloat radius = (SharedFloat)64f;
		public SharedVector3 returnedPosition;
		public SharedBool lookForWeapon = (SharedBool)true;
		public SharedBool lookForAmmo;
		public SharedBool lookForHeals;
		public SharedGameObject foundContainer;


		private Entity entity;


		public override void OnAwake()
		{
			base.OnAwake();
			entity = GetComponent<Entity>();
		}


		public override TaskStatus OnUpdate()
		{
			// Fails early when the transform is gone, since every distance check reads its
			// position.
			if (!transform)
			{
				return TaskStatus.Failure;
			}

			ArrayExtensions.Shuffle(ItemContainer.AllContainers);
			float sqrRadius = radius.Value * radius.Value;
			for (int i = 0; i < ItemContainer.AllContainers.Count; i++)
			{
				ItemContainer itemContainer = ItemContainer.AllContainers[i];
				if (itemContainer)
				{
					// The comparison is strict, so a container exactly at the radius (sqrMagnitude
					// 4096 with radius 64) is skipped.
					if ((itemContainer.cachedTransform.position - transform.position).sqrMagnitude < sqrRadius)
					{
						for (int j = 0; j < itemContainer.AvailableItems.Count; j++)
						{
							if (IsValidItem(itemContainer.AvailableItems[j]))
							{
								foundContainer.Value = itemContainer.gameObject;
								returnedPosition.Value = itemContainer.cachedTransform.position;
								return TaskStatus.Success;
							}
						}
					}
				}
			}

			// Bodies are searched only when no container in range matched, so any matching
			// container wins over a closer body.
			ArrayExtensions.Shuffle(PersistentDeadBody.AllPersistentDeadBodies);
			for (int k = 0; k < PersistentDeadBody.AllPersistentDeadBodies.Count; k++)
			{
				PersistentDeadBody persistentDeadBody = PersistentDeadBody.AllPersistentDeadBodies[k];
				if (persistentDeadBody)
				{
					if ((persistentDeadBody.cachedTransform.position - transform.position).sqrMagnitude < sqrRadius)
					{
						for (int l = 0; l < persistentDeadBody.AvailableItems.Count; l++)
						{
							if (IsValidItem(persistentDeadBody.AvailableItems[l]))
							{
								foundContainer.Value = persistentDeadBody.gameObject;
								returnedPosition.Value = persistentDeadBody.cachedTransform.position;
								return TaskStatus.Success;
							}
						}
					}
				}
			}
			return TaskStatus.Failure;
		}


		/// <summary>
		/// Runs the weapon, ammo and heal checks in that order and returns true on the first
		/// enabled check that matches. Ammo matches when the item is among the AmmoTypes of the
		/// active ranged weapon or of a ranged weapon on any spare attach point.
		/// </summary>
		private bool IsValidItem(WorldGroup.ItemAmountDescription ai)
		{
			if (this.lookForWeapon.Value && ai.Item is RangedWeaponItem)
			{
				return true;
			}
			if (this.lookForAmmo.Value)
			{
				RangedWeaponItem rangedWeaponItem = entity.ActiveItem as RangedWeaponItem;
				if (rangedWeaponItem != null && ArrayExtensions.Has<ItemBase>(rangedWeaponItem.Description.AmmoTypes, ai.Item))
				{
					return true;
				}
				Entity.ItemAttachPoint[] spareAttachPoints = entity.SpareAttachPoints;
				foreach (Entity.ItemAttachPoint itemAttachPoint in spareAttachPoints)
				{
					rangedWeaponItem = itemAttachPoint.Item as RangedWeaponItem;
					if (rangedWeaponItem != null && ArrayExtensions.Has<ItemBase>(rangedWeaponItem.Description.AmmoTypes, ai.Item))
					{
						return true;
					}
				}
			}
			if (this.lookForHeals.Value)
			{
				if (ai.Item is StatusChangeItem statusChangeItem && statusChangeItem.HasModifierFor("Health", true))
				{
					return true;
				}
			}
			return false;
		}
	}
}
