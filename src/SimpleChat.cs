using UnityEngine;

/// <summary>
/// The chat box. Active() tells whether it is open for typing.
/// </summary>
public class SimpleChat : MonoBehaviour
{
    private static SimpleChat open;

    public static bool Active()
    {
        return open != null;
    }

    private void OnEnable()
    {
        open = this;
    }

    private void OnDisable()
    {
        if (open == this)
        {
            open = null;
        }
    }
}
