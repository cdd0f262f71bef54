using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message box created from a Resources prefab by Show. Its left and right buttons close the box
/// and then call the callbacks that Show gives; a button without a label is hidden.
/// </summary>
public class MessageBoxHandler : BaseDialogBox
{
    public TextMeshProUGUI BodyText;
    public Button LeftButton;
    public Button RightButton;

    public static MessageBoxHandler Show(string body, TextAlignmentOptions alignment, string rightButton, Action onRightButton, string leftButton, Action onLeftButton)
    {
        GameObject root = UnityEngine.Object.Instantiate(Resources.Load("UI/Message Box")) as GameObject;
        MessageBoxHandler messageBox = root.GetComponent<MessageBoxHandler>();
        messageBox.BodyText.alignment = alignment;
        messageBox.BodyText.text = body;
        messageBox.SetupButton(messageBox.RightButton, rightButton, onRightButton);
        messageBox.SetupButton(messageBox.LeftButton, leftButton, onLeftButton);
        return messageBox;
    }

    private void SetupButton(Button button, string label, Action onClick)
    {
        button.gameObject.SetActive(!string.IsNullOrEmpty(label));
        if (string.IsNullOrEmpty(label))
        {
            return;
        }
        button.GetComponentInChildren<Text>().text = label;
        button.onClick.AddListener(this.Close);
        if (onClick != null)
        {
            button.onClick.AddListener(() => onClick());
        }
    }
}
