using UnityEngine;

/// <summary>
/// Plays a full-screen movie. ActivePlayer is the player showing one now, or null.
/// </summary>
public class MoviePlayer : MonoBehaviour
{
    public static MoviePlayer ActivePlayer;

    private void OnEnable()
    {
        ActivePlayer = this;
    }

    private void OnDisable()
    {
        if (ActivePlayer == this)
        {
            ActivePlayer = null;
        }
    }
}
