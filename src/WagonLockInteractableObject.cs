/*
 * Opens a wagon's prisoner cage. If the wagon allows release and the player hands over the jail
 * key item, every prisoner counted on the wagon is spawned beside it and released, and then the
 * lock is switched off. Otherwise a short message explains why the cage stays shut.
 */
using UnityEngine;

public class WagonLockInteractableObject : InteractableObject
{
	public WagonControllerEx Wagon;

	public override void OnInteract()
	{
		base.OnInteract();
		WorldGroup worldGroup = Wagon.GetWorldGroup();
		if (worldGroup != null && Wagon != null)
		{
			if (Wagon.CanReleasePrisoners())
			{
				// The result of TakeItem gates the release. Without the key, the message names the
				// missing item.
				if (PlayerActions.Instance.entity.TakeItem(Wagon.JailKeyItem))
				{
					FreePrisoners(worldGroup);
				}
				else
				{
					InformationalScreen.Instance.AddSmallMessage("$WagonLock_OpenCage".Localize(Wagon.JailKeyItem.Name), 3f, 0.5f, false);
				}
			}
			else
			{
				InformationalScreen.Instance.AddSmallMessage("$WagonLock_UnableInteract".Localize(), 3f, 0.5f, false);
			}
		}
	}

	private void FreePrisoners(WorldGroup wg)
	{
		if (Wagon.WagonPrisoners > 0)
		{
			for (int prisonerIndex = Wagon.WagonPrisoners - 1; prisonerIndex >= 0; prisonerIndex--)
			{
				if (Wagon == null || wg == null)
				{
					break;
				}
				// Each prisoner appears 4 to 5 units behind the wagon and 2 to 3 units to its left
				// or right, chosen by a coin flip.
				int side = Random.Range(0f, 1f) > 0.5f ? 1 : -1;
				Vector3 formationPoint = new Vector3(Random.Range(0f, 1f), 0f, Random.Range(0f, 1f));
				Vector3 position = Wagon.VisualPart.position - Wagon.VisualPart.forward * Random.Range(4f, 5f) + Wagon.VisualPart.right * Random.Range(2f, 3f) * side;
				Entity entity = wg.CreateUnit(formationPoint, position, true, wg.PrisonerPrefabs.RandomElement(), null, 0f);
				// The unit is marked Captured before release. The wagon and group prisoner counts
				// each drop by one per spawned unit.
				entity.AINavMeshHumanoid.State = AINavMeshHumanoid.EState.Captured;
				PlayerActions.Instance.DoRelease(entity.AINavMeshHumanoid);
				Wagon.ReleasePrisoner();
				wg.Prisoners--;
			}
		}
		// Hiding the lock afterwards keeps the cage from being opened again.
		if (base.gameObject)
		{
			base.gameObject.SetActive(value: false);
		}
	}
}
