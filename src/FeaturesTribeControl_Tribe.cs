/*
 * Holds the Unity UI references for one tribe panel, which are assigned in the inspector. The only
 * logic is in the nested button group. It can switch the command buttons on or off in one call,
 * and it can strip their runtime click listeners in one call.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeaturesTribeControl_Tribe : MonoBehaviour
{
	/// <summary>
	/// Serializable, so the inspector shows the whole button group as one assignable field of the
	/// panel.
	/// </summary>
	[System.Serializable]
	public class ButtonsDescription
	{
		public Button Attack;

		public Button Gather;

		public Button Settle;

		public Button TameHorses;

		public Button Patrol;

		public Button SendToOther;

		public Button Upgrade;

		public Button TravelTo;

		public Button PutItemsTo;

		public Button Disband;

		public Button SetSignalSmoke;

		public Button CreateSquad;

		public Color BlockedColor;

		public Color UpgradeColor;

		/// <summary>
		/// Sets interactable on eleven buttons; SetSignalSmoke is not touched. All eleven must be
		/// assigned, because a null one throws and leaves the buttons after it unchanged.
		/// </summary>
		public void TurnButtons(bool enabled)
		{
			PutItemsTo.interactable = enabled;
			CreateSquad.interactable = enabled;
			Disband.interactable = enabled;
			TravelTo.interactable = enabled;
			Upgrade.interactable = enabled;
			SendToOther.interactable = enabled;
			Patrol.interactable = enabled;
			TameHorses.interactable = enabled;
			Settle.interactable = enabled;
			Gather.interactable = enabled;
			Attack.interactable = enabled;
		}

		/// <summary>
		/// RemoveAllListeners drops only listeners added from code at runtime; persistent listeners
		/// set in the inspector stay. SetSignalSmoke keeps all its listeners.
		/// </summary>
		public void ResetHandlers()
		{
			Attack.onClick.RemoveAllListeners();
			Gather.onClick.RemoveAllListeners();
			Settle.onClick.RemoveAllListeners();
			TameHorses.onClick.RemoveAllListeners();
			SendToOther.onClick.RemoveAllListeners();
			Patrol.onClick.RemoveAllListeners();
			Upgrade.onClick.RemoveAllListeners();
			TravelTo.onClick.RemoveAllListeners();
			Disband.onClick.RemoveAllListeners();
			PutItemsTo.onClick.RemoveAllListeners();
			CreateSquad.onClick.RemoveAllListeners();
		}
	}

	public Text Name;

	public Button LocateButton;

	public Text MembersText;

	public Text HorsesText;

	public Text NeedsText;

	public Text WarriorsWorkingText;

	public RectTransform OverpopulatedIcon;

	public Scrollbar Scrollbar;

	public ScrollRect ScrollRect;

	public ButtonsDescription Buttons;

	public RectTransform GroupsRoot;

	public Button ItemsButton;

	public Text ItemsText;

	public Image ItemsDownImage;

	public Image ItemsUpImage;

	public LoopScrollRect ItemsList;

	public Text OrdersText;

	public Button AddOrderButton;

	public Button SetsButton;

	public LoopScrollRect OrdersList;
}
