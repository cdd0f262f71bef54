/*
 * Decides whether the player may call their horse and, if so, starts bringing it over. CanBeUsed
 * runs every check without stopping at the first failure, so cantUseString holds the message of
 * the last failing check. CantBeUsedReason only returns that stored text, so it is meaningful only
 * after CanBeUsed. EndUse repeats the distance test, sets the path calculator from horse to
 * player, and starts the player's CallHorse coroutine.
 */
using Pathfinding;
using TheasTools;
using TheasTools.NPC;
using UnityEngine;
 
public class CallHorseAbility : Ability
{

	public override string CantBeUsedReason(Entity entity)
	{
		return this.cantUseString;
	}

	public override bool CanBeUsed(Entity entity)
	{
		bool result = true;
		// The break ends only this search; the later checks still run and can overwrite the
		// message.
		for (int i = 0; i < AIHumanoidSenses.AllSenses.Count; i++)
		{
			if (AIHumanoidSenses.AllSenses[i].GainingEnemy == PlayerActions.Instance.entity || AIHumanoidSenses.AllSenses[i].SeenEnemy == PlayerActions.Instance.entity)
			{
                this.cantUseString = "$CallHorseAbility_EnemyTooClose".Localize();
				result = false;
				break;
			}
		}
		for (int j = 0; j < AnimalController.AllAnimals.Count; j++)
		{
			if (AnimalController.AllAnimals[j].CurrentTarget == PlayerActions.Instance.gameObject)
			{
				this.cantUseString = "$CallHorseAbility_DangerAnimal".Localize();
				result = false;
				break;
			}
		}
		if (PersonalHorse.Instance != null && PersonalHorse.Instance.GetIsKnocked())
		{
			this.cantUseString = "$CallHorseAbility_HorseKnocked".Localize();
			result = false;
		}
		if (PersonalHorse.Instance != null && PersonalHorse.Instance.cachedTransform != null)
		{
			// Squared distances skip the square root: with CallDistance 150 the limit is 22500, so
			// a horse 160 away (25600) is refused.
			float sqrDistance = Vector3.SqrMagnitude(PersonalHorse.Instance.cachedTransform.position - PlayerActions.Instance.cachedTransform.position);
			if (sqrDistance > CallHorseAbility.CallDistance * CallHorseAbility.CallDistance)
			{
				this.cantUseString = "$CallHorseAbility_HorseTooFar".Localize();
				result = false;
			}
		}
		RaycastHit raycastHit;
		// Casting down from 128 units above for 127 units ends one unit above the player, so only
		// things overhead on LayerMask count.
		if (Physics.Raycast(PlayerActions.Instance.cachedTransform.position + Vector3.up * 128f, Vector3.down, out raycastHit, 127f, this.LayerMask))
		{
			if (raycastHit.transform != null)
			{
				if (raycastHit.transform.GetComponentInParent<SettlementBuilding>() != null)
				{
					this.cantUseString = "$CallHorseAbility_BuildingTooClose".Localize();
					result = false;
				}
			}
		}
		return result;
	}

	public override bool EndUse(Entity e)
	{
		if (PersonalHorse.Instance != null)
		{
			float sqrMagnitude = (PersonalHorse.Instance.cachedTransform.position - PlayerActions.Instance.cachedTransform.position).sqrMagnitude;
			// Strict less-than, while CanBeUsed refuses only above the limit, so a horse at
			// exactly 150 passes CanBeUsed but is not called.
			if (sqrMagnitude < CallHorseAbility.CallDistance * CallHorseAbility.CallDistance)
			{
				PlayerActions.Instance.CallHorseAbilityUsed = true;
				PlayerActions.Instance.PathCalculator.From = PersonalHorse.Instance.cachedTransform.position;
				PlayerActions.Instance.PathCalculator.To = PlayerActions.Instance.cachedTransform.position;
				PlayerActions.Instance.PathCalculator.StartCalculation(EnvironmentVariables.Instance.NavigationLayerCosts.Natives, -1);
				PlayerActions.Instance.StartCoroutine(PlayerActions.Instance.CallHorse());
			}
		}
		// Returns false whether or not the horse was called.
		return false;
	}

	private string cantUseString;

	public static float CallDistance = 150f;

	public Texture2D HorseIcon;

	public LayerMask LayerMask;

}
