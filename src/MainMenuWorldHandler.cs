/*
 * Holds the UI references for one saved-world entry in the main menu; it has no behaviour of its
 * own, so other code fills and reads these fields.
 */
using RoslynCSharp;
using RoslynCSharp.Compiler;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;


public class MainMenuWorldHandler : MonoBehaviour
{
	public Button Button;

	public Button DeleteButton;

	public RawImage Screenshot;

	public Text Name;

	public TextMeshProUGUI UpText;

	public TextMeshProUGUI BottomText;

	public RectTransform ActiveWorld;
}
