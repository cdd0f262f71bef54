using System;
using UnityEngine;

/// <summary>
/// Calls its actions when the mouse pointer enters or leaves this UI element (the event system
/// calls OnPointerEnter and OnPointerExit).
/// </summary>
public class MouseEnterExitTrigger : MonoBehaviour
{
    public Action onPointerEnter;

    public Action onPointerExit;

    public void OnPointerEnter()
    {
        onPointerEnter?.Invoke();
    }

    public void OnPointerExit()
    {
        onPointerExit?.Invoke();
    }
}
