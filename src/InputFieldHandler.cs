/*
 * A text-entry dialog box created from a Resources prefab by Show. While the dialog is enabled, it
 * pushes a time-scale request that it pops on disable. It also keeps the static Instances count of
 * open dialogs and marks the mouse as needed every frame. Its left and right buttons close the
 * box, and the callbacks that Show adds receive the typed text.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldHandler : BaseDialogBox
{
    public TextMeshProUGUI BodyText;
    public Button LeftButton;
    public Button RightButton;
    public InputField InputBox;

    private TimeManager.TimeScaleRequest timeScaleRequest;

    public static int Instances = 0;

    private void Awake()
    {
        // Clears the prefab's placeholder text before Show fills it.
        this.BodyText.text = string.Empty;
        this.InputBox.text = string.Empty;
        // Close is added here, before Show adds its callbacks, so it is invoked before them on
        // click.
        this.LeftButton.onClick.AddListener(this.Close);
        this.RightButton.onClick.AddListener(this.Close);
    }

    protected override void OnEnable()
    {
        Instances++;
        base.OnEnable();
        // Resets all axes and buttons for a frame, so keys held when the box opens are not read as
        // new input.
        Input.ResetInputAxes();
        // The request is kept so OnDisable pops exactly this one.
        this.timeScaleRequest = TimeManager.Instance.PushTimeScale(this, 0.01f, 0.5f);
    }

    protected override void OnDisable()
    {
        TimeManager.Instance.PopTimeScale(this.timeScaleRequest);
        Instances--;
        base.OnDisable();
    }

    private void LateUpdate()
    {
        // Set in LateUpdate on each frame, so the dialog keeps the cursor even if other code
        // clears the flag earlier in the frame.
        HUD.MouseNeeded = true;
    }

    public static InputFieldHandler Show(string body, TextAlignmentOptions alignment = TextAlignmentOptions.Center, string rightButton = "OK", Action<string> onRightButton = null, string leftButton = null, Action<string> onLeftButton = null, params KeyValuePair<string, Action>[] buttons)
    {
        UnityEngine.Object prefab = Resources.Load("UI/Input Field Box");
        GameObject root = UnityEngine.Object.Instantiate(prefab) as GameObject;
        InputFieldHandler inputBox = root.GetComponent<InputFieldHandler>();
        inputBox.BodyText.alignment = alignment;
        inputBox.BodyText.text = body;

        for (int i = 0; i < buttons.Length; i++)
        {
            KeyValuePair<string, Action> currentButton = buttons[i];

            // Extra buttons are cloned from RightButton before its text and callback are set
            // below, so they do not carry that label. They are shown explicitly because
            // RightButton may be inactive.
            GameObject btn = UnityEngine.Object.Instantiate(inputBox.RightButton.gameObject, inputBox.RightButton.transform.parent);
            btn.SetActive(true);
            btn.GetComponentInChildren<Text>().text = currentButton.Key;

            if (currentButton.Value != null)
            {
                // Extra button actions take no argument and do not receive the typed text.
                btn.GetComponentInChildren<Button>().onClick.AddListener(() => currentButton.Value());
            }
        }

        // A null or empty rightButton hides the button; it defaults to "OK". leftButton defaults
        // to null, so it is hidden unless given.
        if (!string.IsNullOrEmpty(rightButton))
        {
            inputBox.RightButton.gameObject.SetActive(true);
            inputBox.RightButton.GetComponentInChildren<Text>().text = rightButton;

            if (onRightButton != null)
            {
                // The text is read when the button is clicked, not when Show runs, so the callback
                // gets what the player typed.
                inputBox.RightButton.onClick.AddListener(() => onRightButton(inputBox.InputBox.text));
            }
        }
        else
        {
            inputBox.RightButton.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(leftButton))
        {
            inputBox.LeftButton.gameObject.SetActive(true);
            inputBox.LeftButton.GetComponentInChildren<Text>().text = leftButton;

            if (onLeftButton != null)
            {
                inputBox.LeftButton.onClick.AddListener(() => onLeftButton(inputBox.InputBox.text));
            }
        }
        else
        {
            inputBox.LeftButton.gameObject.SetActive(false);
        }

        return inputBox;
    }
}
