using UnityEngine;

/// <summary>
/// The form for writing a mail. IsActive is true while it is open.
/// </summary>
public class Mailbox_Compose : MonoBehaviour
{
    public static bool IsActive;

    private void OnEnable()
    {
        IsActive = true;
    }

    private void OnDisable()
    {
        IsActive = false;
    }
}
