using UnityEngine;

/// <summary>
/// Drives a wagon: its parts, its lock and the prisoners it carries.
/// </summary>
public class WagonControllerEx : MonoBehaviour
{
}
