using UnityEngine;

/// <summary>
/// How a character moves: standing or crouching, jumping, taking a hit or reacting, and what it
/// does with its hands and stamina.
/// </summary>
public class CharacterLocomotion : MonoBehaviour
{
    public bool Crouching;

    /// <summary>Stamina per second: above 0 it recovers, below 0 it is spent.</summary>
    public float StaminaConsumption;

    /// <summary>How busy the hands are with drawing or holstering a weapon (0 ready, 1 busy).</summary>
    public float WeaponHandsState;

    public bool TakingHit;

    /// <summary>Set while the character plays a reaction (surprise, flinch).</summary>
    public bool IsInReaction;

    /// <summary>The activity played now (sitting, lying, ...).</summary>
    public int currentActivityType;

    /// <summary>A jump asked for this frame.</summary>
    public bool JumpRequested;

    public bool EnemyAware;

    public bool GetCrouchState()
    {
        return Crouching;
    }

    public bool IsNotTakingHit()
    {
        return !TakingHit;
    }

    public void ResetJump()
    {
        JumpRequested = false;
    }

    public void SetEnemyAware(bool aware)
    {
        EnemyAware = aware;
    }
}
