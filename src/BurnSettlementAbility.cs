/*
 * Lets the player burn the enemy settlement they stand in once it is empty. CanBeUsed finds the
 * nearest spawned group of the first enemy faction, rejects a populated group or a building under
 * the downward ray, and stores the group and a localized reason for CantBeUsedReason. EndUse then
 * starts the burn coroutine on the player if the hold was almost complete.
 */
using UnityEngine;

public class BurnSettlementAbility : Ability
{
    public ParticleSystem[] ParticleSystems;
    public LayerMask LayerMask;
    public float BurnTime = 5f;
    /// <summary>
    /// Set by CanBeUsed and read by EndUse, so EndUse acts on the group from the last check.
    /// </summary>
    private WorldGroup worldGroup;
    private string cantUseString;

    public override string CantBeUsedReason(Entity entity) => this.cantUseString;

    public override bool CanBeUsed(Entity entity)
    {
        Vector3 position = PlayerActions.Instance.cachedTransform.position;
        this.worldGroup = WorldGroup.WorldGroup_FindNearestByNation(PlayerActions.Instance.entity.Faction.EnemyFactions[0], position, true);
        if (this.worldGroup == null || !this.worldGroup.Spawned || !this.worldGroup.ContainsPoint(position, 1.1f))
        {
            this.cantUseString = "$BurnSettlementAbility_NotInsideSettlement".Localize();
            return false;
        }
        if (this.worldGroup.Units.Units.Count > 0)
        {
            this.cantUseString = "$BurnSettlementAbility_Populated".Localize();
            return false;
        }
        // Casts down 127 units from 128 above the player, so the ray stops one unit above them; a
        // hit under a SettlementBuilding blocks burning.
        if (Physics.Raycast(position + Vector3.up * 128f, Vector3.down, out RaycastHit hit, 127f, this.LayerMask) && hit.transform != null && hit.transform.GetComponentInParent<SettlementBuilding>() != null)
        {
            this.cantUseString = "$BurnSettlementAbility_BuildingTooClose".Localize();
            return false;
        }
        // Otherwise checkSaveAbility decides: a null or empty string means usable.
        this.cantUseString = PlayerActions.checkSaveAbility(PlayerActions.Instance.entity);
        return string.IsNullOrEmpty(this.cantUseString);
    }

    public override bool EndUse(Entity e)
    {
        // Only a hold above 99 percent burns; EndUse returns false either way.
        if (this.worldGroup != null && this.HoldPercentage() > 0.99f)
            PlayerActions.Instance.StartCoroutine(PlayerActions.Instance.BurnSettlement(this.worldGroup, this.BurnTime, this.ParticleSystems));
        return false;
    }
}
