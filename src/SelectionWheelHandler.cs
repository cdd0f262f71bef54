using System;
using UnityEngine;

/// <summary>
/// A wheel of choices; choosing one calls back with its index and closes the wheel. Only one
/// wheel is open at a time.
/// </summary>
public class SelectionWheelHandler : MonoBehaviour
{
    public static SelectionWheelHandler ActiveSelectionWheel;

    public string[] Choices = new string[0];

    public Action<int> OnSelected;

    public static SelectionWheelHandler Show(string[] choices, Action<int> onSelected)
    {
        SelectionWheelHandler wheel = new GameObject("Selection Wheel").AddComponent<SelectionWheelHandler>();
        wheel.Choices = choices;
        wheel.OnSelected = onSelected;
        ActiveSelectionWheel = wheel;
        return wheel;
    }

    public void Select(int index)
    {
        OnSelected(index);
        Close();
    }

    public void Close()
    {
        if (ActiveSelectionWheel == this)
        {
            ActiveSelectionWheel = null;
        }
        Destroy(gameObject);
    }
}
