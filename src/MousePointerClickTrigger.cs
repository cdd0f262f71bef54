using System;
using UnityEngine;

/// <summary>
/// Calls its action when this UI element is clicked (the event system calls OnPointerClick).
/// </summary>
public class MousePointerClickTrigger : MonoBehaviour
{
    public Action onPointerClick;

    public void OnPointerClick()
    {
        onPointerClick?.Invoke();
    }
}
