using UnityEngine;

/// <summary>
/// Marks a building of a settlement; abilities that need open ground refuse under one.
/// </summary>
public class SettlementBuilding : MonoBehaviour
{
}
