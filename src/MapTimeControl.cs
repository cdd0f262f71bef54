/*
 * Drives the map's time-speed buttons. Awake hooks click and hover handlers onto each button. A
 * click selects that button and either clears or replaces the single time-scale request kept in
 * timeScaleRequest. OnEnable greys out and locks every button while the player is mounted or on a
 * wagon. Disabling the panel, or a loading screen appearing, drops the request and reselects the
 * speed-1 button.
 */
using System;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MapTimeControl : MonoBehaviour
{
	[Serializable]
	public class MapControlButton
	{
		public bool Interactable;

		public bool Selected;

		public GameObject Button;

		public Image Icon;

		public Image MainBG;

		public MouseEnterExitTrigger EnterExit;

		public MousePointerClickTrigger Click;

		public int Speed;
	}

	public MapControlButton[] AllButtons;

	public GameObject WarningPanel;

	/// <summary>
	/// Holds the one active speed-up; null means normal time. Each push is preceded by a pop, so
	/// requests never stack.
	/// </summary>
	private TimeManager.TimeScaleRequest timeScaleRequest;

	public Sprite Default;

	public Sprite Pressed;

	public Sprite Selected;

	public Sprite Hover;

	public Color EnabledColor;

	public Color DisabledColor;

	public void Awake()
	{
		foreach (MapControlButton mapControlButton in AllButtons)
		{
			// Each closure captures its own button. A click on a locked button is ignored, and an
			// allowed click makes that button the only selected one.
			mapControlButton.Click.onPointerClick += delegate
			{
				if (mapControlButton.Interactable)
				{
					DeselectAll();
					Select(mapControlButton);
					// Speed 1 means no override, so the request is dropped instead of pushing a
					// scale of 1.
					if (mapControlButton.Speed == 1)
					{
						ResetTimeScale();
					}
					else
					{
						// Popping first replaces the old request: choosing speed 3 and then 5
						// leaves only the speed-5 request.
						TimeManager.Instance.PopTimeScale(timeScaleRequest);
						timeScaleRequest = TimeManager.Instance.PushTimeScale(this, mapControlButton.Speed, 0.1f);
					}
				}
			};
			mapControlButton.EnterExit.onPointerEnter += delegate
			{
				if (mapControlButton.Interactable)
				{
					mapControlButton.MainBG.sprite = Hover;
				}
			};
			mapControlButton.EnterExit.onPointerExit += delegate
			{
				// A selected button gets its Selected sprite back when the pointer leaves it.
				if (mapControlButton.Interactable)
				{
					mapControlButton.MainBG.sprite = mapControlButton.Selected ? Selected : Default;
				}
			};
		}
	}

	public void DeselectAll()
	{
		foreach (MapControlButton mapControlButton in AllButtons)
		{
			mapControlButton.Selected = false;
			mapControlButton.MainBG.sprite = Default;
		}
	}

	public void Select(MapControlButton b)
	{
		b.Selected = true;
		b.MainBG.sprite = Selected;
	}

	/// <summary>
	/// With withSelection, the highlight also returns to the speed-1 button so the UI matches
	/// normal time.
	/// </summary>
	private void ResetTimeScale(bool withSelection = false)
	{
		TimeManager.Instance.PopTimeScale(timeScaleRequest);
		timeScaleRequest = null;
		if (withSelection)
		{
			DeselectAll();
			foreach (MapControlButton mapControlButton in AllButtons)
			{
				if (mapControlButton.Speed == 1)
				{
					Select(mapControlButton);
				}
			}
		}
	}

	public void OnDisable()
	{
		GameplayEvents.LoadingScreenWillAppear.Unsubscribe(OnLoadingScreenAppear);
		ResetTimeScale(withSelection: true);
	}

	public void OnEnable()
	{
		// Speed changes are refused while riding or on a wagon: the buttons are greyed out, made
		// non-interactive, and the warning is shown.
		bool canChangeSpeed = true;
		if (PlayerActions.Instance != null && PlayerActions.Instance.characterWeaponController != null && (PlayerActions.Instance.characterWeaponController.Mounted || PlayerActions.Instance.characterWeaponController.MountedWagon))
		{
			canChangeSpeed = false;
		}
		foreach (MapControlButton mapControlButton in AllButtons)
		{
			if (canChangeSpeed)
			{
				mapControlButton.Icon.color = EnabledColor;
			}
			else
			{
				mapControlButton.Icon.color = DisabledColor;
			}
		}
		foreach (MapControlButton mapControlButton in AllButtons)
		{
			mapControlButton.Interactable = canChangeSpeed;
		}
		WarningPanel.SetActive(!canChangeSpeed);
		DeselectAll();
		foreach (MapControlButton mapControlButton in AllButtons)
		{
			if (mapControlButton.Speed == 1)
			{
				Select(mapControlButton);
			}
		}
		GameplayEvents.LoadingScreenWillAppear.Subscribe(OnLoadingScreenAppear, false);
	}

	private void OnLoadingScreenAppear(GameplayEvents.LoadingScreenWillAppearEvent e)
	{
		// Resets only when a speed-up is active, otherwise the selection is left alone.
		if (timeScaleRequest != null)
		{
			ResetTimeScale(withSelection: true);
		}
	}
}
