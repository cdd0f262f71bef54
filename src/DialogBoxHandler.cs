using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog box with a two-line header, a text, a question and answer buttons, created by Show from
/// the Resources prefab of its type. An answer button calls its callback and closes the box when
/// the callback returns true.
/// </summary>
public class DialogBoxHandler : BaseDialogBox
{
    public enum EType
    {
        Default
    }

    public TextMeshProUGUI HeaderUpper;
    public TextMeshProUGUI HeaderLower;
    public TextMeshProUGUI Text;
    public TextMeshProUGUI Question;
    /// <summary>The inactive button that each answer button is cloned from, beside it.</summary>
    public Button ButtonTemplate;

    public static DialogBoxHandler Show(EType type)
    {
        GameObject root = UnityEngine.Object.Instantiate(Resources.Load("UI/Dialog Box/" + type)) as GameObject;
        return root.GetComponent<DialogBoxHandler>();
    }

    public void SetupHeader(string upper, string lower)
    {
        this.HeaderUpper.text = upper;
        this.HeaderLower.text = lower;
    }

    public void SetupText(string text)
    {
        this.Text.text = text;
    }

    public void SetupQuestion(string question)
    {
        this.Question.text = question;
    }

    public void SetupButton(string label, Func<bool> onClick, out Button button)
    {
        button = UnityEngine.Object.Instantiate(this.ButtonTemplate, this.ButtonTemplate.transform.parent);
        button.gameObject.SetActive(true);
        button.GetComponentInChildren<UnityEngine.UI.Text>().text = label;
        button.onClick.AddListener(() =>
        {
            if (onClick())
            {
                this.Close();
            }
        });
    }
}
