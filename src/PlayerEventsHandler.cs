using UnityEngine;

/// <summary>
/// The player's life events; RespawningPlayer is set while the player is brought back after dying.
/// </summary>
public class PlayerEventsHandler : MonoBehaviour
{
    public static PlayerEventsHandler Instance;

    public bool RespawningPlayer;

    private void Awake()
    {
        Instance = this;
    }
}
