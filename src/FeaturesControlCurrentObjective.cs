/*
 * Shows the currently tracked objective in a panel that the player can minimize and lock. Awake
 * wires the lock and minimize buttons and records the starting height of the groups rect. OnEnable
 * fills the panel at once and subscribes to six gameplay events. Each event handler only sets a
 * flag, and Update rebuilds the text at most once per frame. The lock state decides whether a
 * refresh re-expands a minimized panel.
 */
using UnityEngine.UI;
using UnityEngine;

public class FeaturesControlCurrentObjective : MonoBehaviour
{
	public Button MinimizeButton;
	public Button LockButton;
	public Image LockImage;
	public Text Header;
	public Text Content;
	public Sprite LockedLock;
	public Sprite UnlockedLock;
	public GameObject MissionDescription;
	public GameObject Delimiter;
	public RectTransform Root;
	public RectTransform GroupsRect;
	public ContentSizeFitter Fitter;
	public bool Minimized;
	public bool ObjectivesLocked;

	/// <summary>
	/// Height of GroupsRect captured in Awake; minimizing resets GroupsRect to this value.
	/// </summary>
	private float defaultGroupsRectSize = 0;
	/// <summary>
	/// Dirty flag set by the event handlers and cleared in Update after the rebuild.
	/// </summary>
	private bool updateConditionGroupInformation = false;

    public void Awake()
	{
		if (this.ObjectivesLocked)
			LockImage.sprite = LockedLock;
		else
			LockImage.sprite = UnlockedLock;

		// Clearing script-added listeners first means each click runs this toggle only once.
		LockButton.onClick.RemoveAllListeners();
        LockButton.onClick.AddListener(() =>
		{
			ObjectivesLocked = !ObjectivesLocked;

            if (ObjectivesLocked)
				LockImage.sprite = LockedLock;
			else
				LockImage.sprite = UnlockedLock;
                
		});

		MinimizeButton.onClick.RemoveAllListeners();
        // Minimized is flipped before OnMinimizeClick, because that method only applies the
        // current value and never changes it.
        MinimizeButton.onClick.AddListener(() =>
		{
            Minimized = !Minimized;

            OnMinimizeClick();
        });
        
		this.defaultGroupsRectSize = GroupsRect.sizeDelta.y;
	}

    private void OnMinimizeClick()
    {
        Fitter.enabled = !Minimized;
        Delimiter.SetActive(!Minimized);
        MissionDescription.SetActive(!Minimized);

        if (Minimized)
        {
            // The fitter was disabled above so that this fixed height of 38 stays in place; while
            // expanded, the enabled fitter sizes Root to its content.
            Root.sizeDelta = new Vector2(Root.sizeDelta.x, 38);
            GroupsRect.sizeDelta = new Vector3(GroupsRect.sizeDelta.x, defaultGroupsRectSize);
            MinimizeButton.transform.rotation = Quaternion.Euler(0, 0, 180);
        }
        else
        {
            MinimizeButton.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }

    public void OnEnable()
    {
	    // Passing true refreshes the text without forcing the panel open. Events raised while the
	    // panel was disabled were missed, so this call catches up.
	    UpdateConitionInfo(true);
	    
        GameplayEvents.ConditionGroupCompleted.Subscribe(ConditionGroupCompleted, false);
        GameplayEvents.ConditionGroupUpdated.Subscribe(ConditionGroupUpdated, false);
        GameplayEvents.EntityInterrogationFinished.Subscribe(EntityInterrogationFinished, false);
        GameplayEvents.ItemCrafted.Subscribe(ItemCrafted, false);
		GameplayEvents.EntityPickedUpItem.Subscribe(ItemPickedUp, false);
		GameplayEvents.ConditionGroupSelected.Subscribe(ConditionGroupSelected, false);
    }

    /// <summary>
    /// Unsubscribing mirrors OnEnable, so a disabled panel does no work on these events.
    /// </summary>
    public void OnDisable()
    {
        GameplayEvents.ConditionGroupCompleted.Unsubscribe(ConditionGroupCompleted);
        GameplayEvents.ConditionGroupUpdated.Unsubscribe(ConditionGroupUpdated);
        GameplayEvents.EntityInterrogationFinished.Unsubscribe(EntityInterrogationFinished);
        GameplayEvents.ItemCrafted.Unsubscribe(ItemCrafted);
        GameplayEvents.EntityPickedUpItem.Unsubscribe(ItemPickedUp);
        GameplayEvents.ConditionGroupSelected.Unsubscribe(ConditionGroupSelected);
    }

    private void ConditionGroupCompleted(GameplayEvents.ConditionGroupCompletedEvent e)
    {
        updateConditionGroupInformation = true;
    }

    private void ConditionGroupUpdated(GameplayEvents.ConditionGroupUpdatedEvent e)
    {
	    updateConditionGroupInformation = true;
    }

    private void EntityInterrogationFinished(GameplayEvents.EntityInterrogationFinishedEvent e)
    {
	    updateConditionGroupInformation = true;
    }

    private void ItemCrafted(GameplayEvents.ItemCraftedEvent e)
    {
	    updateConditionGroupInformation = true;
    }

    private void ItemPickedUp(GameplayEvents.EntityPickedUpItemEvent e)
    {
	    updateConditionGroupInformation = true;
    }

    private void ConditionGroupSelected(GameplayEvents.ConditionGroupSelectedEvent e)
    {
	    updateConditionGroupInformation = true;
    }

    /// <summary>
    /// Coalesces events. For example, a craft and a pickup in the same frame set the flag twice but
    /// cause one rebuild.
    /// </summary>
    public void Update()
    {
	    if (this.updateConditionGroupInformation)
	    {
		    UpdateConitionInfo();

		    this.updateConditionGroupInformation = false;
	    }
    }

    /// <summary>
    /// Uses only the first condition group with AllowTracking and ignores the rest. If none
    /// qualifies, info stays empty and Root is hidden.
    /// </summary>
    public void UpdateConitionInfo(bool doNotMaximize = false)
    {
        var info = string.Empty;

        // Shown again on every refresh; the onboarding case below can hide it again.
        LockButton.gameObject.SetActive(true);

        for (int i = 0; i < ConditionGroup.AllConditionGroups.Count; i++)
        {
            var conditionGroup = ConditionGroup.AllConditionGroups[i];

            if (conditionGroup.AllowTracking)
            {
                this.Header.text = conditionGroup.Name;

                info = HUD.FillConditionGroupDescription(conditionGroup, PlayerActions.Instance.entity, true, false, false);

                // The tag check is case-insensitive, so a tag such as "Onboarding_Intro" matches.
                // While no personal horse exists, the lock is forced off and hidden, so the panel
                // cannot stay locked.
                if (PersonalHorse.Instance == null && conditionGroup.Tag.ToLower().StartsWith("onboarding"))
                {
                    ObjectivesLocked = false;
                    LockButton.gameObject.SetActive(false);
                }

                break;
            }
        }

        this.Root.gameObject.SetActive(!string.IsNullOrEmpty(info));
        this.Content.text = info;

        // When the panel is unlocked, a refresh expands it. When locked, the player's minimized
        // state is kept. OnEnable passes true, so enabling the panel never expands it.
        if (!doNotMaximize)
        {
            if (!ObjectivesLocked)
            {
                Minimized = false;
                OnMinimizeClick();
            }
        }
    }
}
